/*
 * Tree node variant that, unlike IISTreeNode, keeps its own untried moves, selects children
 * without arguments and updates from a numeric result.
 */
namespace Scopa.Bot.MCTS
{
    public interface ITreeNode
    {
        int Visited { get; set; }

        ITreeNode Parent
        {
            get;
            set;
        }

        IBotMove Move
        {
            get;
            set;
        }

        int WhoJustMoved
        {
            get;
            set;
        }

        ITreeNode AddChild(IBotMove move, IBotState state);

        ITreeNode SelectChild();

        IBotMove SelectUntriedMove();

        void Update(double results);

        IBotMove GetBestMove();

        bool HasMovesToTry();

        bool HasChildren();
    }
}
