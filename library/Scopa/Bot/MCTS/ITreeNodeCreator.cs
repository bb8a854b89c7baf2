/*
 * Builds the root of an ITreeNode tree from a state.
 */
namespace Scopa.Bot.MCTS
{
    public interface ITreeNodeCreator
    {
        ITreeNode GenerateRootNode(IBotState state);
    }
}
