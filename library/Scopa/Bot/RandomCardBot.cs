/*
 * Picks a card uniformly at random from the player's hand and plays it with the first capture
 * option the game lists, or with no capture; an empty hand yields null.
 */
using System;
using Scopa.Logic;
using NM = Scopa.Logic;

namespace Scopa.Bot
{
	[Serializable()]
	public class RandomCardBot : IBot
	{
		public RandomCardBot ()
		{
		}

		#region IBot implementation

		public NM.PlayCard CalculateMove (int player, NM.Game game)
		{
			var zone = game.GameState.ZoneById(player);
			if (zone.Cards.Count == 0)
				return null;
			var rnd = new Random();
			// The upper bound of Next is exclusive, so any index from 0 to Count - 1 can come out.
			var cardIndex = rnd.Next(0, zone.Cards.Count);
			var card = zone.Cards[cardIndex];
			var possibilities = game.GetPossibilities(card);
			var playcard = new NM.PlayCard();
			playcard.PlayerId = player;
			playcard.PlayedCard = card;
			if (possibilities.Count > 0)
				playcard.TakenCards = possibilities[0];
			else
				playcard.TakenCards = new System.Collections.Generic.List<int>();
			
			return playcard;
		}

		public void StopCalculate ()
		{
		}

		#endregion
	}
}
