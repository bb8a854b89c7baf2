/*
 * Game position the search drives: list and apply moves, detect the end, score a player, and
 * clone.
 */
using System.Collections.Generic;

namespace Scopa.Bot.MCTS
{
    public interface IBotState
    {
        List<IBotMove> GetAvailableMoves();
        List<IBotMove> GetAvailableMoves(int iterations);
        void DoMove(IBotMove move);
        bool IsTerminalState();
        double GetResults(int player);
        int PlayerToMove();
        IBotState Clone();
        /// <summary>
        /// ISScopaBotState redeals the other players' hidden cards here.
        /// </summary>
        IBotState CloneAndRandomize();
        IBotMove GetSimulationMove();
        IBotMove GetSimulationMove(int iterations);
    }
}
