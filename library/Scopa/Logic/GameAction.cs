/*
 * Defines the moves sent to a game as protobuf-serializable actions. The ProtoInclude tags 1 and 2
 * let protobuf-net write a GameAction reference and read back the right subclass, PlayCard or
 * StartGame. Accept performs double dispatch: each subclass passes itself to the IActionVisitor
 * overload for its own type, so game logic handles each move in a typed Visit method.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using VelteVio.Rules;

namespace Scopa.Logic {
	[Serializable]
	[ProtoContract]
	[ProtoInclude(1, typeof(PlayCard))]
	[ProtoInclude(2, typeof(StartGame))]
	public abstract class GameAction : IProtoSerializable {
		public abstract bool Undoable { get; }

		public abstract T Accept<T>(IActionVisitor<T> visitor, IGame game);
	}

	[Serializable]
	[ProtoContract]
	public class PlayCard : GameAction {
		public PlayCard() {
		}

		[ProtoMember(1)]
		public int PlayerId { get; set; }

		[ProtoMember(2)]
		public int PlayedCard { get; set; }
		
		[ProtoMember(3)]
		public List<int> TakenCards {
			get {
				return takenCards;
			}
			set {
				// A null list, such as one a serializer might assign, becomes empty so readers can
				// iterate without checking.
				if (value == null) {
					takenCards = new List<int> ();
				} else {
					takenCards = value;
				}
			}
		}

		public override T Accept<T>(IActionVisitor<T> visitor, IGame game) {
			return visitor.Visit (game, this);
		}

		public override bool Undoable {
			get {
				return false;
			}
		}												

		public override string ToString () {
			string cs;
			if (TakenCards != null) {
				cs = "";
				foreach (int i in TakenCards) {
					cs += i + " ";
				}
				cs = string.Format ("[{0}]", cs);
			} else {
				cs = "null";
			}
			return string.Format ("[PlayCard: PlayerId={0}, PlayedCard={1}, TakenCards={2}, Undoable={3}]", PlayerId, PlayedCard, cs, Undoable);
		}																		   

		private List<int> takenCards = new List<int> ();
	}												

	[Serializable]
	[ProtoContract]
	public class StartGame : GameAction {
		public StartGame() {
        }

		public override T Accept<T>(IActionVisitor<T> visitor, IGame gameState) {
			return visitor.Visit (gameState, this);
		}							

		public override bool Undoable {
			get {
				return false;
			}
		}
	}
}
