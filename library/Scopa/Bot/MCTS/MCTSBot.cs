/*
 * Runs a plain Monte Carlo tree search over a full copy of the game, without hiding opponents'
 * cards. Each iteration clones the root state, descends ScopaNode children by UCT while a node has
 * no untried move, expands one random untried move, plays uniformly random moves to the end of the
 * game, and on the way back up adds the result for each node's mover. The most visited root child
 * becomes the PlayCard. ScopaBotState adapts a Game to the bot interfaces: it turns hand cards
 * into moves, applies moves through Game.Process, scores a finished game as a team score
 * difference and can build a copy in which opponents' hands are re-dealt from their pooled cards.
 */
using Scopa.Logic ;
using System ;
using System.Collections.Generic ;
using System.Linq ;
using System.Diagnostics ;

namespace Scopa.Bot.MCTS {
	public class MCTSBot : IMCTSBot, IBot {
		private bool stop = false;
		public MCTSBot(int iterations = 1000) => Iterations = iterations;

		public int Iterations
		{ get; set; }

		public double Exploration
		{ get; set; }

		public void StopCalculate() {
			stop = true;
		}

		public PlayCard CalculateMove(int player, Game game) {
			stop = false;
			ITreeNodeCreator creator = new ScopaNodeTreeCreator();
			IBotState state = new ScopaBotState(game);
			ITreeNode rootNode = creator.GenerateRootNode(state);

			for (int i = 0; i < Iterations && !stop; i++) {
				ITreeNode node = rootNode;
				// Each iteration plays on a clone, so the root state and the real game stay
				// untouched.
				IBotState board = state.Clone();

				while (!node.HasMovesToTry() && node.HasChildren()) {
					node = node.SelectChild();
					board.DoMove(node.Move);
				}

				if (node.HasMovesToTry()) {
					IBotMove untriedMove = node.SelectUntriedMove();
					board.DoMove(untriedMove);
					node = node.AddChild(untriedMove, board);
				}

				// Rollout: random legal moves until the game is finished.
				while (!board.IsTerminalState()) {
					board.DoMove(board.GetSimulationMove());
				}

				while (node != null) {
					node.Update(board.GetResults(node.WhoJustMoved));
					node = node.Parent;
				}
			}

			var move = rootNode.GetBestMove() as ScopaMove;
			return new PlayCard {
				PlayerId = player,
				PlayedCard = move.PlayedCard,
				TakenCards = move.Takens
			};
		}
	}

	public class ScopaBotState : IBotState {
		public Game game;
		public List<IBotMove> available;
		public int currentPlayer;
		protected Zone currentScope;
		protected Zone currentCaptured;
		protected Zone opponentScope;
		protected Zone opponentCaptured;
		protected Zone hand;
		protected Zone table;

		public ScopaBotState(Game game) {
			this.game = game;
			this.currentPlayer = game.GameState.CurrentPlayer.Id;
			SetZones(game.GameState);
		}

		protected void SetZones(GameState state) {
			// C# % keeps the sign, so for id 2 the value (1 - 2) % 2 is -1, still non-zero. The
			// opponent zones therefore stay opposite to the current ones: ids 0 and 2 get
			// Scope0/Captured0 against Scope1/Captured1, and ids 1 and 3 get the reverse.
			currentScope = (state.CurrentPlayer.Id % 2 != 0) ? state.Scope1 : state.Scope0;
			currentCaptured = (state.CurrentPlayer.Id % 2 != 0) ? state.Captured1 : state.Captured0;
			opponentScope = ((1 - state.CurrentPlayer.Id) % 2 != 0) ? state.Scope1 : state.Scope0;
			opponentCaptured = ((1 - state.CurrentPlayer.Id) % 2 != 0) ? state.Captured1 : state.Captured0;
			hand = state.ZoneById(state.CurrentPlayer.Id);
			table = state.Table;
		}

		public List<IBotMove> GetAvailableMoves(int iterations) {
			return GetAvailableMoves();
		}

		public List<IBotMove> GetAvailableMoves() {
			var state = game.GameState;
			// The capacity uses the cached hand; the hand is then re-read, because moves applied
			// since SetZones may have changed the current player.
			available = new List<IBotMove>(hand.Cards.Count);
			hand = state.ZoneById(state.CurrentPlayer.Id);

			foreach (int c in hand.Cards) {
				var possibilities = state.GetPossibilities(c);
				ScopaMove move;
				// A card with no capture yields one discard move; a card that can capture yields
				// one move per capture option and no discard.
				if (possibilities.Count == 0) {
					move = new ScopaMove() {
						PlayerId = PlayerToMove(),
						PlayedCard = c,
						Takens = new List<int>()
					};
					available.Add(move);
				}
				foreach (var t in possibilities) {
					move = new ScopaMove() {
						PlayerId = PlayerToMove(),
						PlayedCard = c,
						Takens = new List<int>(t)
					};
					available.Add(move);
				}
			}

			return available;
		}

		public void DoMove(IBotMove move) {
			var action = move as ScopaMove;
			// The game receives its own copy of the taken cards, not the move's list.
			game.Process(new PlayCard() {
				PlayerId = action.PlayerId,
				PlayedCard = action.PlayedCard,
				TakenCards = new List<int>(action.Takens)
			});
		}

		public bool IsTerminalState() {
			return game.GameState.FinishedGame;
		}

		public double GetResults(int player) {
			return ScoreDifference(player);
		}

		/// <summary>
		/// The result is the mover's team total minus the team of the next seat: totals [7, 4] with
		/// the player on team 0 give 3.
		/// </summary>
		private double ScoreDifference(int player) {
			int[] scores = game.MatchState.TotalScoreSums();
			int playerTeam = game.GameState.Players[player].TeamId;
			int opponentTeam = game.GameState.Players[(player + 1) % game.MatchState.numberOfPlayers].TeamId;

			return scores[playerTeam] - scores[opponentTeam];
		}

		/// <summary>
		/// Returns only the sign of the same comparison: 1, -1 or 0.
		/// </summary>
		private double WinOrLoss(int player) {
			int[] scores = game.MatchState.TotalScoreSums();
			int playerTeam = game.GameState.Players[player].TeamId;
			int opponentTeam = game.GameState.Players[(player + 1) % game.MatchState.numberOfPlayers].TeamId;

			if (scores[playerTeam] > scores[opponentTeam]) return 1;
			else if (scores[opponentTeam] > scores[playerTeam]) return -1;
			else return 0;
		}

		public int PlayerToMove() {
			return game.GameState.CurrentPlayer.Id;
		}

		public IBotState Clone() {
			return new ScopaBotState(game.Clone());
		}

		/// <summary>
		/// The current player's hand and the table stay as they are. Every other hand is pooled,
		/// shuffled and re-dealt at its old size; for example, two opponents holding 3 and 2 cards
		/// receive 3 and 2 random cards from the pooled 5.
		/// </summary>
		public IBotState CloneAndRandomize() {
			int owner = game.GameState.CurrentPlayer.Id;
			Game clone = game.Clone();
			// Fixed at four entries, so seats beyond the number of players keep size 0 and are
			// dealt nothing.
			int[] handSizes = new int[] { 0, 0, 0, 0 };
			List<int> notOwnedCards = new List<int>();
			int i;
			for (i = 0; i < clone.MatchState.numberOfPlayers; i++) {
				if (i != owner) {
					handSizes[i] = clone.GameState.ZoneById(i).Cards.Count;
					notOwnedCards.AddRange(clone.GameState.ZoneById(i).Cards);
					clone.GameState.ZoneById(i).RemoveCards(clone.GameState.ZoneById(i).Cards);
				}
			}

			notOwnedCards.Shuffle();
			List<int>[] hands = new List<int>[4];
			for (int j = 0; j < hands.Length; j++) {
				if (j != owner) {
					hands[j] = new List<int>();
				}
			}
			for (int k = 0; k < hands.Length; k++) {
				if (k != owner) {
					hands[k].AddRange(notOwnedCards.Take(handSizes[k]));
					// Removes the dealt cards from the pool by value, which relies on card ids
					// appearing only once.
					notOwnedCards.RemoveAll(c => hands[k].Contains(c));
				}
			}

			for (int l = 0; l < clone.MatchState.numberOfPlayers; l++) {
				if (l != owner) {
					clone.GameState.ZoneById(l).AddCards(hands[l]);
				}
			}
			// The deck order is also reshuffled, so later draws differ between samples.
			clone.GameState.Deck.Cards.Shuffle();

			return new ScopaBotState(clone);
		}

		/// <summary>
		/// Picks uniformly among all legal moves.
		/// </summary>
		public IBotMove GetSimulationMove() {
			var random = new Random();
			var moves = GetAvailableMoves();
			return moves[random.Next(0, moves.Count)];
		}

		/// <summary>
		/// The argument is only forwarded to GetAvailableMoves, which ignores it.
		/// </summary>
		public IBotMove GetSimulationMove(int iterations) {
			var random = new Random();
			var moves = GetAvailableMoves(iterations);
			return moves[random.Next(0, moves.Count)];
		}
	}

	public class ScopaNodeTreeCreator : ITreeNodeCreator {
		public ScopaNodeTreeCreator() {
		}

		public ITreeNode GenerateRootNode(IBotState state) {
			// A state of another type casts to null, and the ScopaNode constructor then throws
			// ArgumentNullException.
			return new ScopaNode(state as ScopaBotState);
		}
	}
}
