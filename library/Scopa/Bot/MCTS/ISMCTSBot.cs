/*
 * Chooses a card to play for the bot's seat. It first scans the hand for a capture involving the
 * gold seven, or the gold king when the mode enables it, or a capture that makes a scopa. It then
 * settles a last card with only one sensible play, and otherwise runs an information-set Monte
 * Carlo tree search. Each search iteration takes a randomized clone of the state, walks down an
 * ISScopaNode tree using the pluggable selection rule (only among moves legal in that sample),
 * expands one untried move, plays out the rest with the simulation strategy and backs the finished
 * board up to the root. StopCalculate sets a flag read between iterations, and CalculateMove
 * clears it on entry.
 */
using Scopa.Logic ;
using System ;
using System.Collections.Generic ;
using System.Linq ;

namespace Scopa.Bot.MCTS {
	public class ISMCTSBot : IMCTSBot, IBot {
		private Random random;

		public IMCTSSelection selection;
		public IMCTSSimulation simulation;

		/// <summary>
		/// Compared against every candidate play in the killer-move scan below.
		/// </summary>
		private Card goldSeven = Card.Get((int)Ranks.Seven, Suits.Golds);
		private Card goldKing = Card.Get((int)Ranks.King, Suits.Golds);
		private bool stop = false;

		/// <summary>
		/// BaseSelection and RandomHeuristicSimulation(0f) are used when no selection or simulation
		/// strategy is passed in.
		/// </summary>
		public ISMCTSBot(int iterations = 100, double exploration = 2, IMCTSSelection selection = null, IMCTSSimulation simulation = null) {
			Iterations = iterations;
			Exploration = exploration;
			random = new Random();

			if (selection == null) this.selection = new BaseSelection();
			else this.selection = selection;

			if (simulation == null) this.simulation = new RandomHeuristicSimulation(0f);
			else this.simulation = simulation;
		}

		public int Iterations
		{ get; set; }

		public double Exploration
		{ get; set; }

		public void StopCalculate() {
			stop = true;
		}

		public PlayCard CalculateMove(int player, Game game) {
			stop = false;

			var zone = game.GameState.ZoneById(player);
			// Sorts the game's own hand list in place, gold cards first, so the scan below tries
			// gold cards before the others.
			zone.Cards.Sort((a, b) => GoldCompare(a, b));

			//try killer move
			foreach (var c in zone.Cards) {
				var possibilities = game.GetPossibilities(c);
				foreach (var t in possibilities) {
					// && binds tighter than ||, so the gold king only counts when
					// GameMode.GoldKing is on, while the gold seven counts whether it is played or
					// taken.
					if (Card.Get(c).Equals(goldSeven) || t.Contains(goldSeven.Id) || Card.Get(c).Equals(goldKing) && game.GameState.GameMode.GoldKing || t.Contains(goldKing.Id) && game.GameState.GameMode.GoldKing) {
						return new PlayCard {
							PlayerId = player,
							PlayedCard = c,
							TakenCards = new List<int>(t)
						};
					}
					else if (game.GameState.WillBeScopa(c, t)) {
						return new PlayCard {
							PlayerId = player,
							PlayedCard = c,
							TakenCards = new List<int>(t)
						};
					}
				}
			}

			// With one card left, an empty table means a plain discard, and a single capture
			// option leaves nothing to search.
			if (zone.Cards.Count == 1) {
				if (game.GameState.Table.Cards.Count == 0) {
					return new PlayCard {
						PlayerId = player,
						PlayedCard = zone.Cards[0],
						TakenCards = new List<int>()
					};
				}
				var possible = game.GetPossibilities(zone.Cards[0]);
				if (possible.Count == 1) {
					return new PlayCard {
						PlayerId = player,
						PlayedCard = zone.Cards[0],
						TakenCards = possible[0]
					};
				}
			}

			return Search(player, game);
		}

		/// <summary>
		/// Gold sorts before non-gold; two golds or two non-golds compare equal, and List.Sort is
		/// not stable, so their relative order is not kept.
		/// </summary>
		private int GoldCompare(int a, int b) {
			Card ca = Card.Get(a);
			Card cb = Card.Get(b);

			if (ca.IsGold == cb.IsGold) {
				return 0;
			}

			else if (ca.IsGold && !cb.IsGold) return -1;
			else return 1;
		}

		private PlayCard Search(int player, Game game) {
			IISTreeNodeCreator creator = new ISScopaNodeTreeCreator();
			IBotState state = new ISScopaBotState(game, simulation);
			IISTreeNode rootNode = creator.GenerateRootNode(state, selection);

			// The budget scales with the mover's hand: 100 iterations and 3 cards give 300
			// determinizations; i starts at 1 and is passed to the state's move and simulation
			// calls.
			int determinizations = Iterations * game.GameState.ZoneById(game.GameState.CurrentPlayer.Id).Cards.Count;
			for (int i = 1; i <= determinizations && !stop; i++) {
				IISTreeNode node = rootNode;
				// Each iteration samples a fresh copy, so the tree is not bound to one guess of
				// the hidden cards.
				IBotState board = state.CloneAndRandomize();

				var moves = board.GetAvailableMoves(i);
				// Descends only while every legal move in this sample already has a child, which
				// guarantees SelectChild at least one candidate.
				while (moves.Count > 0 && node.GetUntriedMove(moves).Count == 0) {
					node = node.SelectChild(moves, Exploration);
					board.DoMove(node.Move);
					moves = board.GetAvailableMoves(i);
				}

				moves = board.GetAvailableMoves(i);
				if (node.GetUntriedMove(moves).Count > 0) {
					var listUntriedMove = node.GetUntriedMove(moves);
					int index = random.Next(0, listUntriedMove.Count);
					var untriedMove = listUntriedMove[index];
					// Read before DoMove, which may pass the turn, so the new child records who
					// made the move.
					int whoMove = board.PlayerToMove();
					board.DoMove(untriedMove);
					node = node.AddChild(untriedMove, whoMove);
				}

				while (!board.IsTerminalState()) {
					board.DoMove(board.GetSimulationMove(i));
				}

				// Every node on the path scores the same finished board from its own
				// WhoJustMoved's side.
				while (node != null) {
					node.Update(board);
					node = node.Parent;
				}
			}

			// The most visited root child is returned.
			var move = rootNode.GetBestMove() as ScopaMove;
			return new PlayCard {
				PlayerId = player,
				PlayedCard = move.PlayedCard,
				TakenCards = move.Takens
			};
		}
	}

	public class ISScopaNodeTreeCreator : IISTreeNodeCreator {
		public ISScopaNodeTreeCreator() {
		}

		/// <summary>
		/// The state is ignored; the root only needs the selection strategy.
		/// </summary>
		public IISTreeNode GenerateRootNode(IBotState state, IMCTSSelection sel) {
			return new ISScopaNode(sel);
		}
	}

	public class ISScopaNode : IISTreeNode {
		private List<IISTreeNode> children;
		private IMCTSSelection selection;

		public ISScopaNode(IISTreeNode parent = null, IBotMove move = null, int player = -1) {
			children = new List<IISTreeNode>();

			Visited = 0;
			Reward = 0;
			Available = 1;
			Parent = parent;
			Move = move;
			WhoJustMoved = player;
		}

		/// <summary>
		/// Root constructor: only nodes built here receive the selection strategy directly, and
		/// AddChild copies it down to each child.
		/// </summary>
		public ISScopaNode(IMCTSSelection sel) : this(null, null) => selection = sel;

		/// <summary>
		/// A move is untried if no child holds it; List.Contains compares with the move type's
		/// Equals.
		/// </summary>
		public List<IBotMove> GetUntriedMove(List<IBotMove> moves) {
			var triedMoves = children.Select(c => c.Move).ToList();
			List<IBotMove> legalMoves = new List<IBotMove>();
			moves.ForEach(m => { if (!triedMoves.Contains(m)) legalMoves.Add(m); });
			return legalMoves;
		}

		public IISTreeNode AddChild(IBotMove move, int player) {
			var node = new ISScopaNode(parent: this, move: move, player: player);
			node.selection = selection;
			children.Add(node);
			return node;
		}

		/// <summary>
		/// Only children whose move is legal in the current sample compete, and ties keep the
		/// earliest child. Every competing child's Available is incremented, counting how often it
		/// could be chosen, so the selection rule can weigh it.
		/// </summary>
		public IISTreeNode SelectChild(List<IBotMove> moves, double exploration = 0.75) {
			var valid = children.Where(c => moves.Contains(c.Move)).ToList();
			double max = UCT(valid[0], exploration);
			var next = valid[0];
			foreach (var child in valid) {
				double uct = UCT(child, exploration);
				if (uct > max) {
					max = uct;
					next = child;
				}
				child.Available++;
			}

			return next;
		}

		private double UCT(IISTreeNode child, double exploration) {
			return selection.UCT(this, child, exploration);
		}

		public void Update(IBotState state) {
			Visited++;
			// The root has WhoJustMoved -1 and only counts visits.
			if (WhoJustMoved != -1)
				Reward += state.GetResults(WhoJustMoved);
		}

		public IBotMove GetBestMove() {
			return RobustChildMove();
		}

		/// <summary>
		/// Picks the child with the most visits, keeping the first on ties.
		/// </summary>
		private IBotMove RobustChildMove() {
			var next = children[0];
			int max = next.Visited;
			foreach (var child in children) {
				if (child.Visited > max) {
					max = child.Visited;
					next = child;
				}
			}
			return next.Move;
		}

		public int Visited
		{ get; set; }

		public double Reward
		{ get; set; }

		public int Available
		{ get; set; }

		public IISTreeNode Parent
		{ get; set; }

		public IBotMove Move
		{ get; set; }

		public int WhoJustMoved
		{ get; set; }
	}
}
