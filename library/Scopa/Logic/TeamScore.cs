/*
 * Breakdown of one team's game score, serialized with protobuf-net and printed by ToString. Each
 * int-array property maps a null assignment, such as one a serializer might make, to an empty
 * array, and the backing fields start empty, so these getters never return null. ToString formats
 * every array through Ids as space-separated values in brackets.
 */
using System;
using ProtoBuf;

namespace Scopa.Logic {
	[Serializable]
	[ProtoContract]
	public class TeamScore {
		public TeamScore() {
		}

		[ProtoMember(1)]
		public int[] Cards {
			get {
				return cards;
			}
			set {
				if (value == null) {
					cards = new int[0];
				} else {
					cards = value;
				}
			}
		}

		[ProtoMember(2)]
		public int[] Scope {							
			get {
				return scope;
			}
			set {
				if (value == null) {
					scope = new int[0];
				} else {
					scope = value;
				}
			}
		}	
		
		[ProtoMember(3)]
		public int[] Primiera {
			get {
				return primiera;
			}
			set {
				if (value == null) {
					primiera = new int[0];
				} else {
					primiera = value;
				}
			}
		}

		[ProtoMember(4)]
		public int[] Golds {
			get {
				return golds;
			}
			set {
				if (value == null) {
					golds = new int[0];
				} else {
					golds = value;
				}
			}
		}												

		[ProtoMember(5)]
		public bool GoldSeven { get; set; }									
	
		[ProtoMember(6)]
		public int[] Napola {
			get {
				return napola;
			}
			set {
				if (value == null) {
					napola = new int[0];
				} else {
					napola = value;
				}
			}
		}
					   
		[ProtoMember(7)]
		public bool GoldKing { get; set; }

		public override string ToString () {
			return string.Format ("[TeamScore: Scope = {0}, Cards = {1}, GoldSeven = {2}, Primiera = {3}, Golds = {4}, Napola = {5}, GoldKing = {6}]", 
				Ids(Scope), Ids(Cards), GoldSeven, Ids(Primiera), Ids(Golds), Ids(Napola), GoldKing);
		}

		private string Ids(int[] cards) {
			string cs;
			// A null array prints the same as an empty one, as [].
			if (cards == null)
				return "[]";
			cs = "";
			foreach (int i in cards) {
				// Each value is followed by a space, so an array holding 3 and 7 prints as [3 7 ].
				cs += i + " ";
			}
			return string.Format ("[{0}]", cs);
		}

		private int[] cards = new int[0];
		private int[] scope = new int[0];
		private int[] primiera = new int[0];
		private int[] golds = new int[0];
		private int[] napola = new int[0];

	}
}
