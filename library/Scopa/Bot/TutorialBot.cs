/*
 * Always plays the first card in its hand, taking the first capture option the game lists or none,
 * and returns null once the hand is empty. It also keeps a static turn counter shared by all
 * instances.
 */
using System;
using System.Collections.Generic;
using Scopa.Logic;
using Scopa.Bot;
using NM = Scopa.Logic;

namespace Scopa.Bot
{
	[Serializable()]
	public class TutorialBot : IBot
	{
		private static int turnCounter = 0;
		
		#region IBot implementation
		
		NM.Game game;
		NM.Zone zone;
		int player;
		
		private static int firstPlayed;
		private static int secondPlayed;
		private static int thirdPlayed;

		public TutorialBot ()
		{
		}


		
		public NM.PlayCard CalculateMove(int player, NM.Game game)
		{
			this.game = game;
			this.player = player;
			this.zone = game.GameState.ZoneById(player);
			
			// When the table holds four cards on the first call, this decrement cancels the
			// increment below, so the counter stays at 0.
			if (game.GameState.Table.Cards.Count == 4 && turnCounter == 0)
			{
				turnCounter--;
			}

			turnCounter++;
			// An empty hand gives null, as play does.
			return zone.Cards.Count == 0 ? null : play(zone.Cards[0]);
		}

		public void StopCalculate ()
		{
		}
		#endregion
		
		private NM.PlayCard play(int card)
		{
			var zone = game.GameState.ZoneById(player);
			if (zone.Cards.Count == 0)
				return null;
			var possibilities = game.GetPossibilities(card);
			var playcard = new NM.PlayCard();
			playcard.PlayerId = player;
			playcard.PlayedCard = card;
			
			if (possibilities.Count > 0)
				playcard.TakenCards = possibilities[0];
			else
				playcard.TakenCards = new List<int>();
			
			return playcard;
		}
	}
}
