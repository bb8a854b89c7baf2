using System.Collections.Generic;
using System.Linq;
using Scopa.Logic;

namespace Scopa.Bot
{
    /// <summary>
    /// Base of the heuristic evaluators: it rates the moves of the player whose turn it is in the
    /// given state. Player indexes (playerIndex, partner, SinglePlay.player) count from the starting
    /// player. The history may be null; then nothing is known of the cards played so far.
    /// </summary>
    public abstract class MoveEvaluator : IMoveEvaluator
    {
        protected GameState state;
        protected BenefitPoints benefit;
        protected GameHistory history;
        protected Zone hand;
        protected Zone table;
        protected Card goldSeven = Card.Get((int)Ranks.Seven, Suits.Golds);
        protected Card goldKing = Card.Get((int)Ranks.King, Suits.Golds);
        protected Card goldTwo = Card.Get((int)Ranks.Two, Suits.Golds);
        protected Card goldThree = Card.Get((int)Ranks.Three, Suits.Golds);
        protected Card goldAce = Card.GoldAce;
        protected int playerIndex;
        protected int partner;
        /// <summary>
        /// True when the player is on the dealer's side, the dealer being the starting player
        /// (start-relative player 0).
        /// </summary>
        protected bool dealerTeam;

        protected MoveEvaluator(GameState state, BenefitPoints benefit, GameHistory history)
        {
            this.state = state;
            this.benefit = benefit;
            this.history = history;
            hand = state.ZoneById(state.CurrentPlayer.Id);
            table = state.Table;
            int players = state.Players.Count;
            playerIndex = (state.CurrentPlayer.Id - state.StartingPlayer.Id + players) % players;
            partner = (playerIndex + 2) % players;
            dealerTeam = state.CurrentPlayer.TeamId == state.StartingPlayer.TeamId;
        }

        protected abstract float EvaluatePoints(int c, List<int> takens);

        protected abstract float EvaluatePointsSingleCard(int playedCard);

        public abstract float CalculateRisk(Move move);

        /// <summary>
        /// A move that takes cards is rated by EvaluatePoints, one that leaves its card on the table
        /// by EvaluatePointsSingleCard.
        /// </summary>
        public float EvaluateMove(Move move)
        {
            if (move.Takens != null && move.Takens.Count > 0)
                return EvaluatePoints(move.Card, move.Takens);
            return EvaluatePointsSingleCard(move.Card);
        }

        protected bool WillBeScopa(int c, List<int> takens)
        {
            return state.WillBeScopa(c, takens);
        }

        /// <summary>
        /// Cards of the given rank in the hand, the played card included.
        /// </summary>
        protected int CountCardsInHand(int rank)
        {
            return hand.Cards.Count(c => Card.Get(c).Rank == rank);
        }

        /// <summary>
        /// 1 when the card takes its pair, a table card of its own rank; 0 otherwise.
        /// </summary>
        protected int Pairing(Card card, List<int> takens)
        {
            return takens.Count(t => Card.Get(t).Rank == card.Rank);
        }

        /// <summary>
        /// True when either side has already taken the card.
        /// </summary>
        protected bool IsCaptured(int cardId)
        {
            return state.Captured0.Cards.Contains(cardId) || state.Captured1.Cards.Contains(cardId)
                || state.Scope0.Cards.Contains(cardId) || state.Scope1.Cards.Contains(cardId);
        }

        /// <summary>
        /// The share of the cards the player can't see (other hands and deck) that could take the
        /// given card from the table; 0 when it is not on the table.
        /// </summary>
        protected float RiskLosingCard(int cardId, List<int> table)
        {
            if (!table.Contains(cardId))
                return 0;
            return UnseenShare(u => CanTake(Card.Get(u).Rank, cardId, table));
        }

        /// <summary>
        /// The share of the unseen cards that have the given rank (0-9), i.e. that could take the
        /// whole table when it sums to that rank's value.
        /// </summary>
        protected float RiskLosingCardByRank(int rank, List<int> table)
        {
            if (table.Count == 0)
                return 0;
            return UnseenShare(u => Card.Get(u).Rank == rank);
        }

        /// <summary>
        /// How much a capture lengthens the team's run of golds from the ace (the napola).
        /// </summary>
        protected float PossibleNapolaPoints(int c, List<int> takens)
        {
            if (takens.Count == 0)
                return 0;
            List<int> team = TeamCards();
            return NapolaRun(team.Concat(takens).Concat(new[] { c })) - NapolaRun(team);
        }

        /// <summary>
        /// True when the team has taken the gold ace, so its napola has begun.
        /// </summary>
        protected bool DefendingNapola()
        {
            return TeamCards().Contains(goldAce.Id);
        }

        /// <summary>
        /// Length of the team's run of golds from the ace.
        /// </summary>
        protected int CurrentNapolaPoints()
        {
            return NapolaRun(TeamCards());
        }

        /// <summary>
        /// The share of unseen sevens when a seven could take from the table (say a 3 and a 4).
        /// </summary>
        protected float SumOfSeven()
        {
            int seven = (int)Ranks.Seven;
            if (!table.Cards.Any(t => CanTake(seven, t, table.Cards)))
                return 0;
            return RiskLosingCardByRank(seven, table.Cards);
        }

        /// <summary>
        /// The share of the twelve aces, twos and threes that the team holds, when a six or a seven
        /// lies on the table: such a team needs the high cards for the primiera.
        /// </summary>
        protected float LowCardsTaken(List<int> table)
        {
            if (!table.Any(t => Card.Get(t).Rank == (int)Ranks.Six || Card.Get(t).Rank == (int)Ranks.Seven))
                return 0;
            return TeamCards().Count(c => Card.Get(c).Rank <= (int)Ranks.Three) / 12f;
        }

        /// <summary>
        /// A card that takes nothing stays on the table: the risk of losing it there.
        /// </summary>
        protected float MuleCard(int card, List<int> takens)
        {
            if (takens.Count > 0)
                return 0;
            return RiskLosingCard(card, table.Cards.Concat(new[] { card }).ToList());
        }

        /// <summary>
        /// The Seven weight for each seven a capture gains, the played card included.
        /// </summary>
        protected float GameOfSeven(Card card, List<int> takens)
        {
            if (takens.Count == 0)
                return 0;
            int sevens = takens.Count(t => Card.Get(t).Rank == (int)Ranks.Seven) + (card.Rank == (int)Ranks.Seven ? 1 : 0);
            return sevens * benefit.Seven;
        }

        /// <summary>
        /// The index of the player who last played a card of the rank, or -1.
        /// </summary>
        protected int WhoPlayedLast(int rank)
        {
            if (history == null)
                return -1;
            // A stack is enumerated from the latest play.
            foreach (SinglePlay play in history.PlayStack)
            {
                if (Card.Get(play.card).Rank == rank)
                    return play.player;
            }
            return -1;
        }

        private List<int> TeamCards()
        {
            return state.CurrentPlayer.TeamId == 0
                ? state.Captured0.Cards.Concat(state.Scope0.Cards).ToList()
                : state.Captured1.Cards.Concat(state.Scope1.Cards).ToList();
        }

        private static int NapolaRun(IEnumerable<int> cards)
        {
            int run = 0;
            while (run < 10 && cards.Contains(Card.GoldAce.Id + run))
                run++;
            return run;
        }

        private float UnseenShare(System.Func<int, bool> predicate)
        {
            List<int> unseen = Card.AllCardsId.Where(c => !hand.Cards.Contains(c) && !table.Cards.Contains(c) && !IsCaptured(c)).ToList();
            if (unseen.Count == 0)
                return 0;
            return unseen.Count(predicate) / (float)unseen.Count;
        }

        /// <summary>
        /// Whether a card of the rank could take the given card from the table: an ace when it takes
        /// all, a card of the same rank, or, when no card of its own rank lies there, a set of table
        /// cards with the given one that sums to its value.
        /// </summary>
        private bool CanTake(int rank, int cardId, List<int> table)
        {
            if (state.GameMode.AceTakesAll && rank == (int)Ranks.Ace)
                return true;
            if (table.Any(t => Card.Get(t).Rank == rank))
                return Card.Get(cardId).Rank == rank;
            int need = rank - Card.Get(cardId).Rank;
            if (need < 0)
                return false;
            bool[] sums = new bool[need + 1];
            sums[0] = true;
            foreach (int t in table.Where(t => t != cardId))
            {
                int v = Card.Get(t).Rank + 1;
                for (int s = need; s >= v; s--)
                    sums[s] |= sums[s - v];
            }
            return sums[need];
        }
    }
}
