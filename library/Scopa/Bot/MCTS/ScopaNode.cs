/*
 * Tree node for MCTSBot. A node snapshots the legal moves of its state when it is built and marks
 * each one tried as it is expanded, so every move is expanded at most once. SelectChild ranks
 * children by UCB1, Update accumulates visits and reward, and GetBestMove returns the move of the
 * most visited child.
 */
using System ;
using System.Collections.Generic ;
using System.Linq ;

namespace Scopa.Bot.MCTS {
	public class ScopaNode : ITreeNode {
		private List<ScopaNode> children;
		private List<ScopaMove> legalMoves;
		private double reward;

		public ScopaNode(IBotState state) {
			if (state == null) { throw new ArgumentNullException("state"); }

			legalMoves = new List<ScopaMove>();
			// For a child, AddChild passes a clone of the board after the move, so this list holds
			// the replies in that position.
			state.GetAvailableMoves().ForEach(m => legalMoves.Add(m as ScopaMove));
			children = new List<ScopaNode>();

			Visited = 0;
			reward = 0;
		}

		public ScopaNode(IBotState state, ScopaMove move, ScopaNode parent) : this(state) {
			if (parent == null) { throw new ArgumentNullException("parent"); }
			if (move == null) { throw new ArgumentNullException("move"); }

			Parent = parent;
			Move = move;
			WhoJustMoved = move.PlayerId;
		}

		public bool HasMovesToTry() {
			return legalMoves.Where(c => !c.tried).Count() > 0;
		}

		public bool HasChildren() {
			return children.Count > 0;
		}

		public ITreeNode Parent
		{ get; set; }

		public IBotMove Move
		{ get; set; }

		public int WhoJustMoved
		{ get; set; }

		public int Visited
		{ get; set; }

		public ITreeNode AddChild(IBotMove move, IBotState state) {
			var node = new ScopaNode(state.Clone() as ScopaBotState, move as ScopaMove, this);
			children.Add(node);
			return node;
		}

		/// <summary>
		/// Every child was backed up in the iteration that created it, so childVisits is at least 1
		/// in GetUCT.
		/// </summary>
		public ITreeNode SelectChild() {
			double max = -1000;
			ScopaNode next = null;

			foreach (ScopaNode child in children) {
				double uct = GetUCT(this, child);
				if (uct > max) {
					max = uct;
					next = child;
				}
			}

			return next;
		}

		public IBotMove SelectUntriedMove() {
			List<ScopaMove> untriedMoves = legalMoves.Where(m => !m.tried).ToList();
			Random random = new Random();
			var move = untriedMoves[random.Next(0, untriedMoves.Count)];
			// The tried flag lives on the ScopaMove object held in legalMoves, so the same move is
			// never drawn again for this node.
			move.tried = true;
			return move;
		}

		public void Update(double results) {
			Visited++;
			reward += results;
		}

		public IBotMove GetBestMove() {
			return RobustChildMove();
		}

		/// <summary>
		/// Alternative pick: highest total reward instead of most visits.
		/// </summary>
		private IBotMove MaxChildMove() {
			ScopaNode node = null;
			double score = -1000;
			foreach (ScopaNode child in children) {
				if (child.reward > score) {
					score = child.reward;
					node = child;
				}
			}
			return node.Move;
		}

		private IBotMove RobustChildMove() {
			ScopaNode node = null;
			int visits = -1000;
			foreach (ScopaNode child in children) {
				if (child.Visited > visits) {
					visits = child.Visited;
					node = child;
				}
			}
			return node.Move;
		}

		private double GetUCT(ScopaNode node, ScopaNode child) {
			int nodeVisits = node.Visited;
			int childVisits = child.Visited;
			double childReward = child.reward;
			double exploration = 1.0;
			// UCB1 with a fixed constant: reward 6 over 3 visits under a parent with 10 visits
			// gives 2 + sqrt(2 · ln 10 / 3) ≈ 2 + 1.24 = 3.24.
			return (childReward / childVisits) + exploration * Math.Sqrt(2 * Math.Log(nodeVisits) / childVisits);
		}
	}
}
