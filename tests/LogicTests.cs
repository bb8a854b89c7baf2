/*
 * Tests the Scopa rules through Game: dealing, play validation, captures and sweeps, the end of a
 * game and of a match, the move history and serialization. Games come either from a seed through
 * NewGame, which deals only when StartGame is processed, or from fixed hands through Build, which
 * needs no StartGame. PlayToEnd then plays random moves drawn from GetPossibilities until
 * FinishedGame is set. Scores are checked against ScoreCalculator on the final state, and
 * serialized values are compared by their JSON text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Scopa.Logic;
using Xunit;

namespace Scopa.Tests
{
    public class LogicTests
    {
        /// <summary>
        /// The deal depends only on the seed, so two games made with the same seed and mode get the
        /// same hands and table. The end-of-match test passes points 0.
        /// </summary>
        static Game NewGame(int seed, GameMode mode, int points = 11)
        {
            return Game.CreateGame(new GameInitializer { RandomSeed = seed, MatchState = new MatchState(mode, 2, points) });
        }

        // A started two-player Scopa game with the given hands and table; player 0 starts and
        // moves. The other cards stay in the deck, or go to Captured0 when emptyDeck is set.
        static Game Build(int[] hand0, int[] hand1, int[] table, bool emptyDeck = false)
        {
            var mode = new GameMode();
            var state = new GameState(mode, 2);
            // Zone id -1 is the table. Each card is taken out of Deck before it goes to its zone,
            // so every card stays in exactly one zone.
            foreach (var (cards, zone) in new[] { (hand0, 0), (hand1, 1), (table, -1) })
            {
                state.Deck.RemoveCards(cards);
                state.ZoneById(zone).AddCards(cards);
            }
            // With no cards left in the deck, the next hand to run out ends the game instead of
            // dealing new cards, as the last-card test needs.
            if (emptyDeck)
            {
                state.Captured0.AddCards(state.Deck.Cards);
                state.Deck.RemoveCards(state.Captured0.Cards);
            }
            // CreateGameTest takes the state as it stands, so player 0 both started the hand and
            // moves first.
            state.StartingPlayer = state.CurrentPlayer = state.Players[0];
            return Game.CreateGameTest(state, new MatchState(mode, 2, 11));
        }

        /// <summary>
        /// With no taken cards, TakenCards is empty, which lays the played card on the table.
        /// </summary>
        static PlayCard Play(int player, int card, params int[] taken)
        {
            return new PlayCard { PlayerId = player, PlayedCard = card, TakenCards = taken.ToList() };
        }

        // Plays a whole game as a user would: a random card of the hand, and one of the takes that
        // Game offers for it (or none). process, when given, runs each move instead of Game.Process.
        static void PlayToEnd(Game game, Random rnd, Action<PlayCard> process = null)
        {
            // The deck has 40 cards and each turn plays one of them, so a game still running after
            // 40 turns can never finish.
            for (int turn = 0; !game.GameState.FinishedGame; turn++)
            {
                Assert.True(turn < 40, "the game does not end");
                var state = game.GameState;
                var hand = state.ZoneById(state.CurrentPlayer.Id).Cards;
                int card = hand[rnd.Next(hand.Count)];
                var takes = game.GetPossibilities(card);
                var move = Play(state.CurrentPlayer.Id, card);
                // When GetPossibilities offers nothing, the move keeps its empty TakenCards and
                // the card is laid down.
                if (takes.Count > 0)
                    move.TakenCards = takes[rnd.Next(takes.Count)];
                (process ?? game.Process)(move);
            }
        }

        /// <summary>
        /// Sorting makes the assertions independent of the order in which cards join a pile.
        /// </summary>
        static int[] Sorted(Zone zone)
        {
            return zone.Cards.OrderBy(c => c).ToArray();
        }

        /// <summary>
        /// Row 1 is two-player Scopa: 3 cards each and 4 on the table leave 40 - 6 - 4 = 30 in the
        /// deck. Row 2 is Scopone: 4 players with 10 cards each use all 40, so the table and deck
        /// are empty. A second StartGame is refused by Validate, and Process throws.
        /// </summary>
        [Theory]
        [InlineData(false, 2, 3, 4, 30)]
        [InlineData(true, 4, 10, 0, 0)]
        public void Start_DealsSameForSameSeed_AndRefusesRestart(bool scopone, int players, int handSize, int tableSize, int deckSize)
        {
            var a = NewGame(42, new GameMode { Scopone = scopone });
            var b = NewGame(42, new GameMode { Scopone = scopone });
            Assert.False(a.GameState.Started);
            a.Process(new StartGame());
            b.Process(new StartGame());

            var s = a.GameState;
            Assert.Equal(players, s.Players.Count);
            Assert.Same(s.StartingPlayer, s.CurrentPlayer);
            for (int p = 0; p < players; p++)
            {
                Assert.Equal(handSize, s.ZoneById(p).Cards.Count);
                Assert.Equal(s.ZoneById(p).Cards, b.GameState.ZoneById(p).Cards);
            }
            Assert.Equal(tableSize, s.Table.Cards.Count);
            Assert.Equal(b.GameState.Table.Cards, s.Table.Cards);
            Assert.Equal(deckSize, s.Deck.Cards.Count);

            Assert.Equal(ActionValidity.GameAlreadyStarted, a.Validate(new StartGame()));
            Assert.Throws<InvalidOperationException>(() => a.Process(new StartGame()));
        }

        [Fact]
        public void Play_Capture_Plain_Sweep_ThenNewHands()
        {
            // Four of Clubs (3), Three of Cups (12), Five of Golds (24) on the table.
            var game = Build(new[] { 33, 9 }, new[] { 1, 2 }, new[] { 3, 12, 24 });
            var s = game.GameState;

            // The Four has a single equal card on the table, so it takes just that card.
            game.Process(Play(0, 33, 3)); // Four takes Four
            Assert.Equal(new[] { 3, 33 }, Sorted(s.Captured0));
            Assert.Equal(new[] { 12, 24 }, s.Table.Cards);
            Assert.Equal(1, s.CurrentPlayer.Id);

            game.Process(Play(1, 1)); // Two of Clubs on the table
            Assert.Equal(new[] { 12, 24, 1 }, s.Table.Cards);

            // The King is worth 10 = 3 + 5 + 2. Clearing the table puts the King in Scope0 instead
            // of Captured0 and records team 0 as the last taker.
            game.Process(Play(0, 9, 12, 24, 1)); // King takes 3 + 5 + 2: a sweep
            Assert.Equal(new[] { 9 }, s.Scope0.Cards);
            Assert.Equal(new[] { 1, 3, 12, 24, 33 }, Sorted(s.Captured0));
            Assert.Empty(s.Table.Cards);
            Assert.Equal(0, s.lastTakenTeamId);

            // The end of Deck.Cards is the top of the deck. Player 0 is dealt first, so this card
            // becomes Player0.Cards[0].
            int top = s.Deck.Cards.Last();
            game.Process(Play(1, 2)); // last card of the hand: three new cards each, from the top
            Assert.Equal(new[] { 2 }, s.Table.Cards);
            Assert.Equal(3, s.Player0.Cards.Count);
            Assert.Equal(3, s.ZoneById(1).Cards.Count);
            Assert.Equal(top, s.Player0.Cards[0]);
            // Build took 2 + 2 + 3 = 7 cards and the new hands take 6, which leaves 27.
            Assert.Equal(40 - 7 - 6, s.Deck.Cards.Count);
            Assert.Equal(0, s.CurrentPlayer.Id);
        }

        /// <summary>
        /// One row for each rule, all on the same table. The King (10) with 3 + 5 = 8 has a wrong
        /// sum. The Four with Three + Ace also sums to 4, but the Four of Clubs lies on the table,
        /// so it must be taken alone. Card 1 is in player 1's hand, not player 0's. Card 2 is not
        /// on the table.
        /// </summary>
        [Theory]
        [InlineData(1, 1, "", ActionValidity.NotYourTurn)]
        [InlineData(0, 1, "", ActionValidity.CardNotInHand)]
        [InlineData(0, 33, "2", ActionValidity.TakenCardNotInTable)]
        [InlineData(0, 9, "12 24", ActionValidity.TakenSumNotCorrect)]
        [InlineData(0, 33, "12 0", ActionValidity.TakeSingleNotValid)]
        [InlineData(0, 33, "3", ActionValidity.Ok)]
        public void Validate_RefusesBadPlays(int player, int card, string taken, ActionValidity expected)
        {
            // Table: Four of Clubs (3), Three of Cups (12), Ace of Clubs (0), Five of Golds (24).
            var game = Build(new[] { 33, 9 }, new[] { 1 }, new[] { 3, 12, 0, 24 });
            // An empty string gives no taken cards.
            var move = Play(player, card, taken.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray());
            Assert.Equal(expected, game.Validate(move));
            // Every refused play must also make Process throw, not only be reported by Validate.
            if (expected != ActionValidity.Ok)
                Assert.Throws<InvalidOperationException>(() => game.Process(move));
        }

        [Fact]
        public void LastCard_EndsGame_TableGoesToLastTaker()
        {
            // The deck is empty and player 1 has no cards, so player 0's last card ends the game.
            var game = Build(new[] { 7 }, new int[0], new[] { 5 }, emptyDeck: true);
            // No capture happens in this game, so the leftover table goes only by this value: both
            // cards end in Captured1.
            game.GameState.lastTakenTeamId = 1;
            game.Process(Play(0, 7));

            var s = game.GameState;
            Assert.True(s.FinishedGame);
            Assert.Empty(s.Table.Cards);
            Assert.Equal(new[] { 5, 7 }, Sorted(s.Captured1));
            // Ending the game records exactly one score in the match, equal to ScoreCalculator's
            // result for the final state.
            var score = Assert.Single(game.MatchState.PreviousScore);
            Assert.Equal(ScoreCalculator.GetScoreCalculator().CalculateGameScore(s).TotalScores, score.TotalScores);
        }

        [Fact]
        public void EndOfGame_ScoresMatch_AndNextGameRotatesStarter()
        {
            // Points 0 makes a match result expected after the first game: Won0 or Won1 for the
            // higher total, Draw on equal totals.
            var game = NewGame(7, new GameMode(), points: 0);
            var match = game.MatchState;
            game.Process(new StartGame());
            PlayToEnd(game, new Random(7));

            var score = Assert.Single(match.PreviousScore);
            Assert.Equal(ScoreCalculator.GetScoreCalculator().CalculateGameScore(game.GameState).TotalScores, score.TotalScores);
            int[] t = score.TotalScores;
            Assert.Equal(t[0] > t[1] ? MatchResult.Won0 : t[0] < t[1] ? MatchResult.Won1 : MatchResult.Draw, match.matchResult);

            int first = game.GameState.StartingPlayer.Id;
            // A new game on the same MatchState gives the start to the other player. After the
            // second game the match holds two scores, and matchResult agrees with GetMatchResult.
            var second = Game.CreateGame(new GameInitializer { RandomSeed = 7, MatchState = match });
            Assert.Equal(1 - first, second.GameState.StartingPlayer.Id);
            second.Process(new StartGame());
            Assert.Equal(1 - first, second.GameState.CurrentPlayer.Id);
            PlayToEnd(second, new Random(8));
            Assert.Equal(2, match.PreviousScore.Count);
            Assert.Equal(match.GetMatchResult(), match.matchResult);
        }

        [Theory]
        [InlineData(1, false, false)]
        [InlineData(2, false, true)]
        [InlineData(3, true, true)]
        public void Possibilities_AreNeverRefused_AndWillBeScopaTellsTheSweep(int seed, bool scopone, bool aceTakesAll)
        {
            // On a table of 2, 3 and 5: the five takes the five alone (not 2 + 3), the eight takes
            // 3 + 5, the nine takes nothing.
            var built = Build(new[] { 14, 17, 18 }, new[] { 15, 16, 19 }, new[] { 21, 22, 24 });
            Assert.Equal(new List<List<int>> { new List<int> { 24 } }, built.GetPossibilities(14));
            Assert.Equal(new List<List<int>> { new List<int> { 22, 24 } }, built.GetPossibilities(17));
            Assert.Empty(built.GetPossibilities(18));

            // At every move it checks that each take GetPossibilities offers, for any card in the
            // hand, validates Ok, and that WillBeScopa, asked before the move, predicts whether
            // the mover's scope pile grows.
            var game = NewGame(seed, new GameMode { Scopone = scopone, AceTakesAll = aceTakesAll });
            game.Process(new StartGame());
            var s = game.GameState;
            int n = s.Players.Count, start = s.StartingPlayer.Id;
            PlayToEnd(game, new Random(seed), move =>
            {
                foreach (int card in s.ZoneById(move.PlayerId).Cards)
                    foreach (var take in game.GetPossibilities(card))
                        Assert.Equal(ActionValidity.Ok, game.Validate(Play(move.PlayerId, card, take.ToArray())));
                bool scopa = s.WillBeScopa(move.PlayedCard, move.TakenCards);
                // Even player ids use Scope0 and odd ones Scope1, so in four-player Scopone
                // players 0 and 2 share a pile.
                var scope = move.PlayerId % 2 == 0 ? s.Scope0 : s.Scope1;
                int before = scope.Cards.Count;
                game.Process(move);
                Assert.Equal(scopa, scope.Cards.Count > before);
                // the history numbers players from the one who started (and is cleared at the end)
                if (!s.FinishedGame)
                    Assert.Equal((move.PlayerId - start + n) % n, game.GameHistory.PlayStack.Peek().player);
            });
        }

        [Theory]
        [InlineData(11, false)]
        [InlineData(12, true)]
        public void WholeSeededGame_AsNewUser(int seed, bool scopone)
        {
            // Napola and GoldKing are turned on. After a full game, all 40 cards must lie in the
            // two captured piles and the two scope piles, each card exactly once.
            var game = NewGame(seed, new GameMode { Scopone = scopone, Napola = true, GoldKing = true });
            game.Process(new StartGame());
            PlayToEnd(game, new Random(seed));

            var s = game.GameState;
            Assert.True(s.FinishedGame);
            var piles = s.Captured0.Cards.Concat(s.Captured1.Cards).Concat(s.Scope0.Cards).Concat(s.Scope1.Cards).ToList();
            Assert.Equal(Card.AllCardsId, piles.OrderBy(c => c));
            var score = Assert.Single(game.MatchState.PreviousScore);
            Assert.Equal(ScoreCalculator.GetScoreCalculator().CalculateGameScore(s).TotalScores, score.TotalScores);
            Assert.True(score.TotalScores.Sum() > 0);
        }

        [Fact]
        public void History_KeepsEachTableAsItWas()
        {
            var game = NewGame(3, new GameMode());
            game.Process(new StartGame());
            var s = game.GameState;
            // ToList copies the dealt table before the move changes Table.Cards.
            var dealt = s.Table.Cards.ToList();
            int card = s.ZoneById(s.CurrentPlayer.Id).Cards[0];
            // FirstOrDefault gives null when no take exists, and the card is then laid down with
            // no taken cards.
            game.Process(Play(s.CurrentPlayer.Id, card, (game.GetPossibilities(card).FirstOrDefault() ?? new List<int>()).ToArray()));
            Assert.NotEqual(dealt, s.Table.Cards);
            // The history stores one table per position, the dealt one and the one after the move,
            // as separate lists.
            Assert.Equal(new[] { dealt, s.Table.Cards }, game.GameHistory.tables);
        }

        /// <summary>
        /// Writes the value with ScopaSerializer to memory and reads it back as T. Position is
        /// reset to 0 because writing leaves the stream at its end.
        /// </summary>
        static T RoundTrip<T>(T value)
        {
            var model = new ScopaSerializer();
            using (var stream = new MemoryStream())
            {
                model.Serialize(stream, value);
                stream.Position = 0;
                return (T)model.Deserialize(stream, null, typeof(T));
            }
        }

        static string Json(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        [Fact]
        public void ZoneReadsBackFromItsJson()
        {
            var zone = new Zone(3, new[] { 7, 26 });
            Assert.Equal(Json(zone), Json(JsonConvert.DeserializeObject<Zone>(Json(zone))));
        }

        [Fact]
        public void ScopaSerializer_RoundTrips()
        {
            var play = Play(1, 23, 4, 15);
            // Read through the base type GameAction, the value still comes back as a PlayCard with
            // the same fields.
            var readPlay = RoundTrip<GameAction>(play);
            Assert.IsType<PlayCard>(readPlay);
            Assert.Equal(Json(play), Json(readPlay));
            Assert.IsType<StartGame>(RoundTrip<GameAction>(new StartGame()));

            var game = NewGame(5, new GameMode { Napola = true, AceTakesAll = true });
            var init = new GameInitializer { RandomSeed = 5, MatchState = game.MatchState };
            Assert.Equal(Json(init), Json(RoundTrip(init)));

            game.Process(new StartGame());
            PlayToEnd(game, new Random(5));
            var match = game.MatchState;
            // A MatchState that holds a finished game's score keeps its result and team scores
            // when read back.
            var read = RoundTrip(match);
            Assert.Equal(Json(match), Json(read));
            Assert.Equal(match.matchResult, read.matchResult);
            Assert.Equal(Json(match.PreviousScore[0].teamScores), Json(read.PreviousScore[0].teamScores));
        }
    }
}
