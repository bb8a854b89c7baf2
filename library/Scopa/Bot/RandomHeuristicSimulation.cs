using Scopa.Bot.MCTS;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Scopa.Bot
{
    /// <summary>
    /// This plays the highest-weighted move with probability heuristicProbability and a random move
    /// otherwise. With 0.8, rand.Next(0,10) &lt; 8 holds for 8 of the 10 draws.
    /// </summary>
    public class RandomHeuristicSimulation : IMCTSSimulation
    {
        /**
         * heuristicProbability must be between 0 and 1
         * say I have heuristicProbability = 0.8 so
         * - number of moves to try = 10
         * - number of heuristic moves to try = 10 * 0.8 = 8
         * - number of random moves to try = 10 - 8 = 2
         */
        private float heuristicProbability = 1;

        public RandomHeuristicSimulation(float heuristicProbability)
        {
            this.heuristicProbability = heuristicProbability;
        }
        /// <summary>
        /// The comparison sorts by weight in descending order, so the first element is the best
        /// move.
        /// </summary>
        private static Comparison<IBotMove> comparison = delegate (IBotMove a, IBotMove b)
        {
            return b.Skew.CompareTo(a.Skew);
        };

        public IBotMove GetSimulationMove(IBotState state, int iterations)
        {
            Random rand = new Random();
            //calculus
            List<IBotMove> moves = state.GetAvailableMoves(iterations);
            if (rand.Next(0, 10) < (10 * heuristicProbability))
            {
                //sort and take best
                moves.Sort(comparison);
                return moves[0];
            }
            //random index
            int index = rand.Next(0, moves.Count);
            return moves[index];
        }
    }
}
