/*
 * Describes one candidate play: card played, cards captured, the mover, and Skew, a heuristic
 * weight ISScopaBotState assigns and selection reads.
 */
using System.Collections.Generic;

namespace Scopa.Bot.MCTS
{
    public interface IBotMove
    {
        int PlayedCard
        {
            get;
            set;
        }

        List<int> Takens
        {
            get;
            set;
        }

        int PlayerId
        {
            get;
            set;
        }
        double Skew
        {
            get;
            set;
        }
    }
}
