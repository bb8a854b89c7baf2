/*
 * Replays a fixed script of moves: the first call plays card 18 with a preset capture list, the
 * next three play cards 26, 4 and 24, and later calls play the first card in hand. The step
 * counter is static, so all instances share it and it carries over between games.
 */
using System;
using System.Collections.Generic;
using Scopa.Logic;
using Scopa.Bot;
using NM = Scopa.Logic;

namespace Scopa.Bot
{
	[Serializable()]
	public class FakeMatchBot : IBot
	{
		private static int turnCounter = 0;
		#region IBot implementation

		NM.Game game;
		NM.Zone zone;
		int player;

		public FakeMatchBot ()
		{
		}
		#region IBot implementation

		public void StopCalculate ()
		{
		}

		#endregion

		public NM.PlayCard CalculateMove(int player, NM.Game game)
		{
			this.game = game;
			this.player = player;
			this.zone = game.GameState.ZoneById(player);

			// When player zero holds two cards at step 1, the counter jumps ahead and the step
			// playing card 26 is skipped.
			if (game.GameState.Player0.Cards.Count == 2 && turnCounter == 1)
			{
				turnCounter++;
			}

			switch (turnCounter)
			{
			case 0:
				var playcard = new NM.PlayCard();
				playcard.PlayerId = player;
				playcard.PlayedCard = 18;
				playcard.TakenCards = new List<int>{ 0, 12, 14 };
				turnCounter++;
				return playcard;
			case 1:
				turnCounter++;
				return play(26);
			case 2:
				turnCounter++;
				return play(4);
			case 3:
				turnCounter++;
			    return play(24);
			}
			
			turnCounter++;
			return play(zone.Cards[0]);
		}
		#endregion

		/// <summary>
		/// Returns null on an empty hand; otherwise takes the first capture option the game lists,
		/// or no capture.
		/// </summary>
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
