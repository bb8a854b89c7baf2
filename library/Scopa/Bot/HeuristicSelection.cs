using Scopa.Bot.MCTS;
using System;

namespace Scopa.Bot
{
    public class HeuristicSelection : IMCTSSelection
    {
        public HeuristicSelection()
        {
        }

        public double UCT(IISTreeNode parent, IISTreeNode child, double exploration)
        {
            //valors de funcio UCT
            float vdx_j = child.Visited;
            //nombre de vegades q els parents han esgat pare
            float n_p = child.Available;
            double skew = 1;
            if (child.Move != null)
            {
                skew = child.Move.Skew;
            }
            double reward = child.Reward;
            //xq estem trobant el MAX d'UCT a quins dels fills castigar
            double x_j = reward;
            // A bias equal to the child move's weight divided by visits is added. It fades as the
            // child is visited more.
            double x_RAVE = skew / vdx_j;
            //Formula pura
            return x_j / vdx_j + exploration * Math.Sqrt(Math.Log(n_p) / vdx_j) + x_RAVE;
        }
    }
}
