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
            float visited = child.Visited;
            //nombre de vegades q els parents han esgat pare
            float available = child.Available;
            double skew = 1;
            if (child.Move != null)
            {
                skew = child.Move.Skew;
            }
            //xq estem trobant el MAX d'UCT a quins dels fills castigar
            double reward = child.Reward;
            // A bias equal to the child move's weight divided by visits is added. It fades as the
            // child is visited more.
            double rave = skew / visited;
            //Formula pura
            return reward / visited + exploration * Math.Sqrt(Math.Log(available) / visited) + rave;
        }
    }
}
