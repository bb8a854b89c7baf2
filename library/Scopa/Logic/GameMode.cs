using System;
using ProtoBuf;

namespace Scopa.Logic {
	/// <summary>
	/// The rule variants of a match. Scopone deals all 40 cards to four players, ten each, and
	/// leaves the table empty; plain Scopa deals three cards to each player per hand.
	/// </summary>
	[Serializable]
	[ProtoContract]
	public class GameMode {
		public GameMode() {
		}

		[ProtoMember(1)]
		public bool Napola { get; set; }

		[ProtoMember(2)]
		public bool GoldKing { get; set; }

		[ProtoMember(3)]
		public bool Scopone { get; set; }

		[ProtoMember(4)]
		public bool AceTakesAll { get; set; }

		/// <summary>
		/// Cards dealt to each player per hand.
		/// </summary>
		public int GetCards() {
			return Scopone ? 10 : 3;
		}
	}
}
