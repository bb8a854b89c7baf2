/*
 * Scores a tree child for selection; the shown implementations return UCT values.
 */
using Scopa.Bot.MCTS;

namespace Scopa.Bot
{
    public interface IMCTSSelection
    {
        double UCT(IISTreeNode parent, IISTreeNode child, double exploration);
    }
}
