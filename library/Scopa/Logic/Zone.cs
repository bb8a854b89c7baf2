/*
 * Zone of card ids kept in a mutable list.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Scopa.Logic {
	[Serializable]
	public class Zone : IZone {
		public int Id { get; private set; }
		public int Owner { get; private set; }														   
		public List<int> Cards { get; private set; }

		public Zone(int id) {
			Id = id;
			Cards = new List<int> ();
		}


		public Zone(int id, int capacity) : this(id) {
			// Replaces the empty list made by the chained constructor with one pre-sized to
			// capacity.
			Cards = new List<int> (capacity);
		}


		[Newtonsoft.Json.JsonConstructorAttribute]
		public Zone(int id, [Newtonsoft.Json.JsonProperty("Cards")] IEnumerable<int> collection) : this(id) {
			if (collection == null) throw new ArgumentNullException ("collection");
			Cards = new List<int> (collection);
		}


		public void AddCards(IEnumerable<int> cards) {
			Cards.AddRange (cards);
		}


		public void RemoveCards(IEnumerable<int> cards) {
			// Removes every occurrence of any listed id, so a duplicated card leaves entirely;
			// cards is enumerated once per held card.
			Cards.RemoveAll (c => cards.Contains(c));
		}

		public override string ToString () {
			string cs = "";
			foreach (int i in Cards) {
				cs += i + " ";
			}
			cs = string.Format ("[{0}]", cs);
			return string.Format ("[Zone: Id={0}, Owner={1}, Cards={2}]", Id, Owner, cs);
		}
	}
}
