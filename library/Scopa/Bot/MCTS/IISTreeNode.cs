/*
 * Node of the information-set search tree: tracks visits, reward and availability, links to parent
 * and move, and offers expand, select, update and best-move steps.
 */
using System.Collections.Generic;

namespace Scopa.Bot.MCTS
{
    /// <summary>
    /// An interface describing TreeNode for MCTS
    /// </summary>
    public interface IISTreeNode
    {
        int Visited
        {
            get;
            set;
        }

        double Reward
        {
            get;
            set;
        }

        /// <summary>
        /// Every shown selection class takes the logarithm of this count in its exploration term.
        /// </summary>
        int Available
        {
            get;
            set;
        }

        IISTreeNode Parent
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

        IISTreeNode AddChild(IBotMove move, int player);

        /// <summary>
        /// The exploration weight defaults to 0.7.
        /// </summary>
        IISTreeNode SelectChild(List<IBotMove> moves, double exploration = 0.7);

        List<IBotMove> GetUntriedMove(List<IBotMove> moves);

        void Update(IBotState state);

        IBotMove GetBestMove();
    }
}
