using Scopa.Bot.MCTS;
using System;

namespace Scopa.Bot
{
    public class RewardSkewSelection : IMCTSSelection
    {
        public RewardSkewSelection()
        {
        }

        public double UCT(IISTreeNode parent, IISTreeNode child, double exploration)
        {
            //valors de funcio UCT
            float vdx_j = child.Visited;
            //nombre de vegades q els parents han esgat pare
            float n_p = child.Available;
            // The child's reward is scaled by the weight of the child's own move; a node with no
            // move has the factor 1.
            double skew = 1;
            if(child.Move != null)
            {
                skew = child.Move.Skew;
            }
            double reward = child.Reward * skew;
            //xq estem trobant el MAX d'UCT a quins dels fills castigar
            double x_j = reward;
            //Formula pura
            return x_j / vdx_j + exploration * Math.Sqrt(Math.Log(n_p) / vdx_j);
        }
    }
}
