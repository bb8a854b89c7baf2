using System;
using System.Collections.Generic;
using System.Linq;

namespace Scopa.Logic
{
    /// <summary>
    /// A seat at the table. Players 0 and 2 form team 0; players 1 and 3 form team 1.
    /// </summary>
    [Serializable]
    public class Player
    {
        public Player(int id)
        {
            Id = id;
            TeamId = id % 2;
        }

        public int Id { get; private set; }
        public int TeamId { get; private set; }
    }

    /// <summary>
    /// Where every card of one game lies, whose turn it is and who took last. Zone ids are the
    /// GameZone values: hands 0..3 are the player ids, shared zones are negative. The last card of
    /// the Deck is its top.
    /// </summary>
    [Serializable]
    public class GameState
    {
        public GameMode GameMode { get; private set; }
        public List<Player> Players { get; private set; }
        public Player CurrentPlayer { get; set; }
        public Player StartingPlayer { get; set; }
        public bool FinishedGame { get; set; }
        /// <summary>
        /// The team that took cards last; it gets the cards left on the table at the end.
        /// </summary>
        public int lastTakenTeamId;

        public Zone Deck { get; private set; }
        public Zone Table { get; private set; }
        public Zone Scope0 { get; private set; }
        public Zone Scope1 { get; private set; }
        public Zone Captured0 { get; private set; }
        public Zone Captured1 { get; private set; }
        public Zone Player0 { get { return hands[0]; } }

        private List<Zone> hands;

        public GameState(GameMode mode, int numberOfPlayers)
        {
            if (mode == null)
                throw new ArgumentNullException("mode");
            GameMode = mode;
            Players = Enumerable.Range(0, numberOfPlayers).Select(i => new Player(i)).ToList();
            hands = Enumerable.Range(0, numberOfPlayers).Select(i => new Zone(i)).ToList();
            Deck = new Zone((int)GameZone.Deck, Card.AllCardsId);
            Table = new Zone((int)GameZone.Table);
            Scope0 = new Zone((int)GameZone.Scope0);
            Scope1 = new Zone((int)GameZone.Scope1);
            Captured0 = new Zone((int)GameZone.Captured0);
            Captured1 = new Zone((int)GameZone.Captured1);
        }

        /// <summary>
        /// Deep copy: the copy's zones and players are its own, so changing or shuffling it leaves
        /// the original as it was.
        /// </summary>
        public GameState(GameState other)
        {
            if (other == null)
                throw new ArgumentNullException("other");
            GameMode = other.GameMode;
            Players = other.Players.Select(p => new Player(p.Id)).ToList();
            hands = other.hands.Select(Copy).ToList();
            Deck = Copy(other.Deck);
            Table = Copy(other.Table);
            Scope0 = Copy(other.Scope0);
            Scope1 = Copy(other.Scope1);
            Captured0 = Copy(other.Captured0);
            Captured1 = Copy(other.Captured1);
            CurrentPlayer = other.CurrentPlayer == null ? null : Players[other.CurrentPlayer.Id];
            StartingPlayer = other.StartingPlayer == null ? null : Players[other.StartingPlayer.Id];
            FinishedGame = other.FinishedGame;
            lastTakenTeamId = other.lastTakenTeamId;
        }

        private static Zone Copy(Zone zone)
        {
            return new Zone(zone.Id, zone.Cards);
        }

        /// <summary>
        /// StartGame ends by giving the turn to the starting player, so a game without a current
        /// player has not started.
        /// </summary>
        public bool Started { get { return CurrentPlayer != null; } }

        public Zone ZoneById(int id)
        {
            if (id >= 0)
                return hands[id];
            switch ((GameZone)id)
            {
                case GameZone.Table: return Table;
                case GameZone.Deck: return Deck;
                case GameZone.Captured0: return Captured0;
                case GameZone.Scope0: return Scope0;
                case GameZone.Captured1: return Captured1;
                case GameZone.Scope1: return Scope1;
                default: throw new ArgumentOutOfRangeException("id", id, "no such zone");
            }
        }

        private IEnumerable<Zone> AllZones()
        {
            return hands.Concat(new[] { Table, Deck, Captured0, Scope0, Captured1, Scope1 });
        }

        public int GetCardZoneId(int cardId)
        {
            Card.CheckCardId(cardId);
            foreach (Zone zone in AllZones())
            {
                if (zone.Cards.Contains(cardId))
                    return zone.Id;
            }
            throw new InvalidOperationException("card " + cardId + " is in no zone");
        }

        /// <summary>
        /// True while the card about to be played is the last one in all hands.
        /// </summary>
        public bool IsLastCardInHand()
        {
            return hands.Sum(h => h.Cards.Count) == 1;
        }

        /// <summary>
        /// Each inner list is one set of table cards the card can take: a table card of the same
        /// value must be taken alone; otherwise any set of cards whose values (Rank + 1) add up to
        /// the card's value. With AceTakesAll an ace takes the whole table.
        /// </summary>
        public List<List<int>> GetPossibilities(int playedCardId)
        {
            Card played = Card.Get(playedCardId);
            var result = new List<List<int>>();
            if (Table.Cards.Count == 0)
                return result;
            if (GameMode.AceTakesAll && played.Rank == (int)Ranks.Ace)
            {
                result.Add(new List<int>(Table.Cards));
                return result;
            }
            int value = played.Rank + 1;
            foreach (int c in Table.Cards)
            {
                if (Card.Get(c).Rank + 1 == value)
                    result.Add(new List<int> { c });
            }
            if (result.Count == 0)
                AddSums(0, value, new List<int>(), result);
            return result;
        }

        private void AddSums(int from, int rest, List<int> chosen, List<List<int>> result)
        {
            if (rest == 0)
            {
                result.Add(new List<int>(chosen));
                return;
            }
            for (int i = from; i < Table.Cards.Count; i++)
            {
                int v = Card.Get(Table.Cards[i]).Rank + 1;
                if (v > rest)
                    continue;
                chosen.Add(Table.Cards[i]);
                AddSums(i + 1, rest - v, chosen, result);
                chosen.RemoveAt(chosen.Count - 1);
            }
        }

        /// <summary>
        /// True when the take clears the table and the card goes to the sweep pile: not for an ace
        /// under AceTakesAll, nor for the last card of the game.
        /// </summary>
        public bool WillBeScopa(int playedCardId, List<int> takenCards)
        {
            if (takenCards == null || takenCards.Count == 0 || Table.Cards.Count == 0)
                return false;
            if (!Table.Cards.All(takenCards.Contains))
                return false;
            if (GameMode.AceTakesAll && Card.Get(playedCardId).Rank == (int)Ranks.Ace)
                return false;
            return !(IsLastCardInHand() && Deck.Cards.Count == 0);
        }

        public override string ToString()
        {
            return string.Format("[GameState: CurrentPlayer={0}, Deck={1}, Table={2}, Hands={3}]",
                CurrentPlayer == null ? -1 : CurrentPlayer.Id, Deck, Table, string.Join(" ", hands));
        }
    }
}
