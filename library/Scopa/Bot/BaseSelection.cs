using Scopa.Bot.MCTS;
using System;

namespace Scopa.Bot
{
    public class BaseSelection : IMCTSSelection
    {
        public BaseSelection()
        {
        }

        /// <summary>
        /// This is UCB1: the mean reward plus exploration times sqrt(ln(Available) / Visited).
        /// Visited is 0 for an unvisited child and then divides by zero.
        /// </summary>
        public double UCT(IISTreeNode parent, IISTreeNode child, double exploration)
        {
            //valors de funcio UCT
            float visited = child.Visited;
            //nombre de vegades q els parents han esgat pare
            float available = child.Available;
            //xq estem trobant el MAX d'UCT a quins dels fills castigar
            double reward = child.Reward;
            //Formula pura
            return reward / visited + exploration * Math.Sqrt(Math.Log(available) / visited);
        }
    }
}
