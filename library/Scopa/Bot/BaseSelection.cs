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
            float vdx_j = child.Visited;
            //nombre de vegades q els parents han esgat pare
            float n_p = child.Available;
            //xq estem trobant el MAX d'UCT a quins dels fills castigar
            double x_j = child.Reward;
            //Formula pura
            return x_j / vdx_j + exploration * Math.Sqrt(Math.Log(n_p) / vdx_j);
        }
    }
}
