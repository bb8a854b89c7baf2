using System.Collections.Generic;
using System.Linq;

namespace Scopa.Bot.MCTS
{
    /// <summary>
    /// A move of the search. Two moves are equal when the same player plays the same card and takes
    /// the same table cards, whatever their order, so a move found again in another deal matches the
    /// node made for it.
    /// </summary>
    public class ScopaMove : IBotMove
    {
        /// <summary>
        /// Set once the move has been expanded into a child node.
        /// </summary>
        public bool tried;

        public int PlayerId { get; set; }

        public int PlayedCard { get; set; }

        public List<int> Takens { get; set; } = new List<int>();

        public double Skew { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as ScopaMove;
            if (other == null)
                return false;
            return PlayerId == other.PlayerId && PlayedCard == other.PlayedCard
                && Takens.Count == other.Takens.Count && !Takens.Except(other.Takens).Any();
        }

        public override int GetHashCode()
        {
            int takens = 0;
            foreach (int t in Takens)
                takens ^= t.GetHashCode();
            return (PlayerId * 397 + PlayedCard) * 397 ^ takens;
        }
    }
}
