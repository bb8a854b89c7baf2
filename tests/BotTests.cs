/*
 * Tests the scopa bots against real games dealt from a fixed seed. Each test deals a two-player
 * game, or a four-player one for scopone, moves chosen cards into the current player's hand and
 * onto the table, and asks a bot or an evaluator for a move or a rating. Moves are checked with
 * the game's own validation rather than against fixed answers, except where one capture is
 * expected. The search tests also work on the information-set state and node directly: random
 * redeals of hidden cards, skew weights on moves, and matching of moves by value.
 */
using System.Collections.Generic;
using System.Linq;
using Scopa.Bot;
using Scopa.Bot.MCTS;
using Scopa.Logic;
using Xunit;

namespace Scopa.Tests
{
    public class BotTests
    {
        static Game NewGame(bool scopone = false)
        {
            // Scopone uses four players, otherwise two; RandomSeed 7 makes the deal repeatable, so
            // Arrange finds the same cards to swap out each run.
            var match = new MatchState(new GameMode { Scopone = scopone }, scopone ? 4 : 2, 11);
            var game = Game.CreateGame(new GameInitializer { RandomSeed = 7, MatchState = match });
            game.Process(new StartGame());
            return game;
        }

        // Puts the cards first in the current player's hand and on the table, swapping them with
        // the cards found there (appending to a table that has fewer).
        static Game Arrange(Game game, int[] hand, int[] table)
        {
            var st = game.GameState;
            // The hand is arranged before the table, so a card listed for both would end up on the
            // table; no test here lists a card twice.
            foreach (var (zone, cards) in new[] { (st.ZoneById(st.CurrentPlayer.Id), hand), (st.Table, table) })
            {
                for (int i = 0; i < cards.Length; i++)
                {
                    // The card may already be in the target zone at another position; the swap
                    // then only reorders that zone.
                    var from = st.ZoneById(st.GetCardZoneId(cards[i]));
                    int j = from.Cards.IndexOf(cards[i]);
                    // When the zone has exactly i cards there is nothing to swap with, so the card
                    // is moved and appended. Each later i then equals the count too, so a short
                    // table is filled by appending.
                    if (i == zone.Cards.Count)
                    {
                        from.Cards.RemoveAt(j);
                        zone.Cards.Add(cards[i]);
                        continue;
                    }
                    // Otherwise the displaced card takes the wanted card's old slot, so each zone
                    // keeps its size and no card is lost or duplicated.
                    from.Cards[j] = zone.Cards[i];
                    zone.Cards[i] = cards[i];
                }
            }
            return game;
        }

        static void AssertValid(Game game, PlayCard move)
        {
            Assert.Equal(ActionValidity.Ok, game.Validate(move));
        }

        [Fact]
        public void SimpleBotsPlayValidMoves()
        {
            // FakeMatchBot's scripted first move: the knight of cups (18) takes 0, 12 and 14 (1+3+5).
            var game = Arrange(NewGame(), new[] { 18, 1, 2 }, new[] { 0, 12, 14, 39 });
            int player = game.GameState.CurrentPlayer.Id;
            // The game is never processed between bots, so each bot sees the same arranged
            // position.
            foreach (IBot bot in new IBot[] { new RandomCardBot(), new TutorialBot(), new FakeMatchBot() })
                AssertValid(game, bot.CalculateMove(player, game));
        }

        [Fact]
        public void MCTSBotPlaysValidMove()
        {
            var game = NewGame();
            AssertValid(game, new MCTSBot(5).CalculateMove(game.GameState.CurrentPlayer.Id, game));
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(2)]
        public void ISMCTSBotSearchesAndTakesGoldSeven(int kind)
        {
            // kind picks the selection strategy under test: 0 base, 1 heuristic, 2 reward skew.
            IMCTSSelection sel = kind == 0 ? new BaseSelection() : kind == 1 ? new HeuristicSelection() : (IMCTSSelection)new RewardSkewSelection();
            var bot = new ISMCTSBot(5, 2, sel, new RandomHeuristicSimulation(0.5f));
            // Nothing in hand can take, so the move comes from the search.
            var game = Arrange(NewGame(), new[] { 0, 11, 35 }, new[] { 3, 14, 17, 38 });
            AssertValid(game, bot.CalculateMove(game.GameState.CurrentPlayer.Id, game));

            // The test expects the search to settle on capturing card 26 alone.
            game = Arrange(NewGame(), new[] { 8, 37, 6 }, new[] { 33, 34, 26, 39 });
            var move = bot.CalculateMove(game.GameState.CurrentPlayer.Id, game);
            AssertValid(game, move);
            Assert.Equal(new List<int> { 26 }, move.TakenCards);
        }

        [Fact]
        public void ISMCTSWeighsADropThatLeavesASweepAsBad()
        {
            // Four aces on the table: dropping the six of clubs leaves 10, which an unseen king sweeps.
            var game = Arrange(NewGame(), new[] { 5, 9, 8 }, new[] { 0, 10, 20, 30 });
            var moves = new ISScopaBotState(game, new RandomHeuristicSimulation(0f)).GetAvailableMoves(10);
            // The drop that leaves a sweep must get a lower skew than every other available move.
            Assert.True(moves.Single(m => m.PlayedCard == 5).Skew < moves.Where(m => m.PlayedCard != 5).Min(m => m.Skew));
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void SkewedSelectionsPreferTheChildWithTheHigherWeight(int kind)
        {
            IMCTSSelection sel = kind == 1 ? new HeuristicSelection() : (IMCTSSelection)new RewardSkewSelection();
            // low and high get equal visit counts and rewards, so Skew (0.5 against 1.5) is the
            // only difference the selection can act on.
            var node = new ISScopaNode(sel).AddChild(new ScopaMove { PlayerId = 0, PlayedCard = 1, Skew = 1 }, 0);
            var low = new ScopaMove { PlayerId = 1, PlayedCard = 2, Skew = 0.5 };
            var high = new ScopaMove { PlayerId = 1, PlayedCard = 3, Skew = 1.5 };
            foreach (var move in new[] { low, high })
            {
                var child = node.AddChild(move, 1);
                child.Visited = 1;
                child.Reward = 1;
            }
            Assert.Same(high, node.SelectChild(new List<IBotMove> { low, high }).Move);
        }

        [Fact]
        public void ISMCTSDealsTheUnseenCardsAnew()
        {
            // Two players: the opponent's hidden hand is drawn from its own cards and the deck.
            var game = NewGame();
            var state = new ISScopaBotState(game, new RandomHeuristicSimulation(0f));
            // With two players the ids are 0 and 1, so 1 - current is the opponent; its real hand
            // is sorted so it can be compared.
            var real = game.GameState.ZoneById(1 - game.GameState.CurrentPlayer.Id).Cards.OrderBy(c => c);
            Assert.Contains(Enumerable.Range(0, 5).Select(i =>
            {
                // Each clone redeals the hidden cards. Playing the first move passes the turn, and
                // the distinct cards the opponent can then play show the hand it was dealt in that
                // clone.
                var deal = state.CloneAndRandomize();
                deal.DoMove(deal.GetAvailableMoves()[0]);
                return deal.GetAvailableMoves().Select(m => m.PlayedCard).Distinct().OrderBy(c => c);
            }), hand => !hand.SequenceEqual(real));
        }

        [Fact]
        public void ISScopaNodeMatchesMovesByValue()
        {
            // Each deal builds new move objects: a node must know them as the child's move.
            var root = new ISScopaNode(new BaseSelection());
            // The stored child takes 33 then 34, same lists them the other way round, and other
            // takes only 33. Only other comes back as untried, so taken cards match regardless of
            // order.
            root.AddChild(new ScopaMove { PlayerId = 1, PlayedCard = 8, Takens = new List<int> { 33, 34 } }, 1);
            var same = new ScopaMove { PlayerId = 1, PlayedCard = 8, Takens = new List<int> { 34, 33 } };
            var other = new ScopaMove { PlayerId = 1, PlayedCard = 8, Takens = new List<int> { 33 } };
            Assert.Equal(new List<IBotMove> { other }, root.GetUntriedMove(new List<IBotMove> { same, other }));
        }

        [Fact]
        public void ScoponeRatesAMultiCardCaptureHigherOnTheStartingSide()
        {
            // The nine of golds (8) takes 33 and 34 (4 + 5): first the starting player, then its
            // opponent with the same cards.
            var game = Arrange(NewGame(true), new[] { 8, 1, 2 }, new[] { 33, 34, 26, 39 });
            GameState st = game.GameState;
            var weights = new BenefitPoints { Pairing = 1f };
            // Only the pairing weight is set; the same capture is rated once for each side.
            var take = new Move { Card = 8, Takens = new List<int> { 33, 34 } };
            float starter = new ScoponeMoveEvaluator(st, weights, game.GameHistory).EvaluateMove(take);

            // Passes the turn to the player after the starter, wrapping by the player count.
            // Arrange then gives that player the same three cards; the empty table list leaves the
            // table as arranged.
            st.CurrentPlayer = st.Players[(st.StartingPlayer.Id + 1) % st.Players.Count];
            Arrange(game, new[] { 8, 1, 2 }, new int[0]);
            float opponent = new ScoponeMoveEvaluator(st, weights, game.GameHistory).EvaluateMove(take);
            Assert.True(starter > opponent);
        }

        [Theory]
        [InlineData("classic")]
        [InlineData("bizarre")]
        [InlineData("scopone")]
        [InlineData("old")]
        public void EvaluatorsRateTakingGoldSevenHigher(string kind)
        {
            var game = Arrange(NewGame(kind == "scopone"), new[] { 6, 37, 1 }, new[] { 26, 33, 34, 39 });
            var weights = new BenefitPoints();
            // Sets every public field of BenefitPoints to 1, so that no weighted term of any
            // evaluator is zero.
            foreach (var f in typeof(BenefitPoints).GetFields())
                f.SetValue(weights, 1f);
            GameState st = game.GameState;
            // kind picks the evaluator; OldMoveEvaluator is the only one built without the game
            // history.
            IMoveEvaluator ev = kind == "classic" ? new ClassicMoveEvaluator(st, weights, game.GameHistory)
                : kind == "bizarre" ? new BizarreMoveEvaluator(st, weights, game.GameHistory)
                : kind == "scopone" ? new ScoponeMoveEvaluator(st, weights, game.GameHistory)
                : (IMoveEvaluator)new OldMoveEvaluator(st, weights);
            // On the same table, the capture of 26 with card 6 is compared with dropping 37.
            var take = new Move { Card = 6, Takens = new List<int> { 26 } };
            var drop = new Move { Card = 37, Takens = new List<int>() };
            Assert.True(ev.EvaluateMove(take) > ev.EvaluateMove(drop));
            // Risk is only checked to be finite, not NaN or infinite, for both moves.
            Assert.True(float.IsFinite(ev.CalculateRisk(take)) && float.IsFinite(ev.CalculateRisk(drop)));
        }
    }
}
