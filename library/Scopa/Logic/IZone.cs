using System.Collections.Generic;

namespace Scopa.Logic {
	/// <summary>
	/// A special purpose collection of cards used mainly for representing the
	/// Deck, the Table, the Captured and Scope sets.
	/// </summary>
	public interface IZone {
		/// <summary>
		/// Add the specified cards to this zone.
		/// </summary>
		/// <param name="cards">the sequence of cards</param>
		void AddCards (IEnumerable<int> cards);

        /// <summary>
        /// In Zone, every copy of each given card is removed, and absent cards are ignored.
        /// </summary>
        void RemoveCards (IEnumerable<int> cards);
	}
}
