/*
 * Builds the root node from a state and a selection strategy.
 */
namespace Scopa.Bot.MCTS
{
    public interface IISTreeNodeCreator
    {
        IISTreeNode GenerateRootNode(IBotState state, IMCTSSelection sel);
    }
}
