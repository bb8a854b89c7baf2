using System;
using System.Linq;
using System.Collections.Generic;

namespace Scopa.Logic {
	// The integer IDs for Cards are not equal to the "Rank" and "Suit" values
	// (0-9, 0-3) which are more easily readable by humans. For instance, the 
	// Ace of Clubs is card 0, the Two of Clubs is card 1, ..., the Knight of 
	// Clubs is card 8, the King of Clubs is card 9, the Ace of Cups is card 10, ...,
	// the Ace of Swords is card 30, the Two of Swords is card 31, etc.
	[Serializable]
	public sealed class Card {
		/// <summary>
		/// These come out as 10 ranks × 4 suits = 40 cards. They depend on the enums staying
		/// contiguous from 0.
		/// </summary>
		const int NumberOfRanks = Ranks.King - Ranks.Ace + 1;
		const int NumberOfSuits = Suits.Swords - Suits.Clubs + 1;
		const int NumberOfCards = NumberOfRanks * NumberOfSuits;

		// Primiera points indexed by rank, from Ace to King
		private static readonly int[] PrimieraPoints = { 16, 12, 13, 14, 15, 18, 21, 10, 10, 10 };

		private Card(int id) {
			Id = id;
		}


		public int Id { get; private set; }												  

		/// <summary>
		/// Example: id 26 gives rank 26 % 10 = 6 (Seven) and suit (26 / 10) % 4 = 2 (Golds), so its
		/// PrimieraValue is 21.
		/// </summary>
		public int Rank { get { return Id % NumberOfRanks; } }

		public int Suit { get { return (Id / NumberOfRanks) % NumberOfSuits; } }

		public bool IsGold { get { return Suit.Equals ((int) Suits.Golds); } }

		public int PrimieraValue { get { return PrimieraPoints [Rank]; } }

		/// <summary>
		/// Built once. Get returns these shared instances instead of new ones.
		/// </summary>
		public static List<Card> AllCards = 
			Enumerable.Range (0, NumberOfCards).Select (i => new Card (i)).ToList ();


		/// <summary>
		/// Compares by Id, so two separate instances of the same card are equal, and null equals
		/// only null.
		/// </summary>
		public static bool operator ==(Card c1, Card c2) {
			if (object.ReferenceEquals (c1, c2))
				return true;
			if (object.ReferenceEquals (c1, null) || object.ReferenceEquals (c2, null))
				return false;
			return c1.Id == c2.Id;
		}


		public static bool operator !=(Card c1, Card c2) {
			return !(c1 == c2);
		}									


		public bool Equals(Card other) {
			return other != null && Id == other.Id;
		}


		public override bool Equals(object obj) {
			return Equals (obj as Card);
		}

	
		public override int GetHashCode() {
			return Id.GetHashCode ();
		}

		public override string ToString () {
			return string.Concat ((Ranks) Rank, " of ", (Suits) Suit);
		}

		public static List<int> AllCardsId = 
			Enumerable.Range (0, NumberOfCards).ToList ();


		public static Card GoldAce {
			get {
				return Card.Get ((int) Ranks.Ace, Suits.Golds);
			}
		}


		/// <summary>
		/// The valid range is 0 to 39. An out-of-range id throws instead of wrapping.
		/// </summary>
		public static void CheckCardId(int id) {
			if (id < 0 || id >= AllCards.Count)
				throw new ArgumentOutOfRangeException ("id", id, "must be between 0 and " + (AllCards.Count - 1));
		}

		public static Card Get(int id) {
			CheckCardId (id);
			return AllCards [id];
		}

		public static Card Get(int rank, Suits suit) {
			if (rank < 0 || rank >= NumberOfRanks)
				throw new ArgumentOutOfRangeException ("rank", rank, "must be between 0 and " + (NumberOfRanks - 1));
			if (!Enum.IsDefined (typeof(Suits), suit))
				throw new ArgumentOutOfRangeException ("suit", suit, "suit is not valid");
			// This is the reverse of Rank and Suit. GoldAce is 0 + 2 × 10 = card 20.
			return AllCards [rank + ((int) suit * NumberOfRanks)];
		}
	}									 

	public enum Ranks : int {
		Ace = 0,
		Two = 1,
		Three = 2,
		Four = 3,
		Five = 4,
		Six = 5,
		Seven = 6,
		Knave = 7,
		Knight = 8,
		King = 9
	}
												 

	public enum Suits : int {
		Clubs = 0,
		Cups = 1,
		Golds = 2,
		Swords = 3
	}


	/// <summary>
	/// Negative values are shared zones. Values 0 to 3 match player ids.
	/// </summary>
	public enum GameZone : int {
		Scope1 = -6,
		Captured1 = -5,
		Scope0 = -4,
		Captured0 = -3,
		Deck = -2,
		Table = -1,
		Player0 = 0,
		Player1 = 1,
		Player2 = 2,
		Player3 = 3
	}						   
}
