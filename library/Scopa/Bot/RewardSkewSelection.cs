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
            float visited = child.Visited;
            //nombre de vegades q els parents han esgat pare
            float available = child.Available;
            // The child's reward is scaled by the weight of the child's own move; a node with no
            // move has the factor 1.
            double skew = 1;
            if(child.Move != null)
            {
                skew = child.Move.Skew;
            }
            //xq estem trobant el MAX d'UCT a quins dels fills castigar
            double reward = child.Reward * skew;
            //Formula pura
            return reward / visited + exploration * Math.Sqrt(Math.Log(available) / visited);
        }
    }
}
