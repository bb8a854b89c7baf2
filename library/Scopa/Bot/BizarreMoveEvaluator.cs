/*
 * Scores candidate moves for a Scopa bot by adding up weights from a BenefitPoints object, using
 * the hand, table, history, partner and special gold cards that the MoveEvaluator base provides.
 * The constructor records ace information once; EvaluatePoints scores a capturing play with help
 * from AceUsage, EvaluatePointsSingleCard scores a card laid down without capture, and
 * CalculateRisk scores what the table leaves exposed.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using NM = Scopa.Logic;

namespace Scopa.Bot
{
	public class BizarreMoveEvaluator : MoveEvaluator
	{
		/// <summary>
		/// The have ace flag shows if there is an ace in the player's hand
		/// </summary>
		private bool haveAce;
		
		/// <summary>
		/// The played aces counter increases when an ace is played
		/// </summary>
		private int playedAces;
		
		/// <summary>
		/// The played gold ace object reference
		/// </summary>
		private NM.SinglePlay playedGoldAce;

		/// <summary>
		/// All three ace fields are computed here, once, from the hand and the play history;
		/// playedGoldAce keeps the first play of the gold ace, or null if there is none.
		/// </summary>
		public BizarreMoveEvaluator (NM.GameState state, BenefitPoints benefit, NM.GameHistory history)
			:base (state, benefit, history)
		{
			this.haveAce = hand.Cards.Count(t => NM.Card.Get(t).Rank == (int)NM.Ranks.Ace) > 0;
			
			this.playedAces = history.PlayStack.Count(t => NM.Card.Get(t.card).Rank == (int)NM.Ranks.Ace);
			
			playedGoldAce = history.PlayStack.Count(t => NM.Card.Get(t.card) == goldAce) > 0 ? history.PlayStack.Where(t => NM.Card.Get(t.card) == goldAce).ToList()[0] : null;
		}

		/// <summary>
		/// c is the played card id and takens the ids it captures; starting from the base capture
		/// weight, every rule that matches adds its own term, so several can fire for one move.
		/// </summary>
		protected override float EvaluatePoints( int c, List<int> takens )
		{
			var playedCard = NM.Card.Get(c);
			
			float res = benefit.Capture;
			res += this.AceUsage(playedCard, takens);
			
			// Give points when scopa is passed
			if (this.WillBeScopa(c, takens))
			{
				res += benefit.TakeScopa;
			}
			
			// Evaluate gold cards
			if (NM.Card.Get(c).IsGold || takens.Count(i => NM.Card.Get(i).IsGold) > 0)
				res += benefit.GoldCard;
			
			// Track primiera opportunity
			if (playedCard.Rank == (int)NM.Ranks.Seven 
				|| playedCard.Rank == (int)NM.Ranks.Six 
				|| takens.Count(i => NM.Card.Get(i).Rank == (int)NM.Ranks.Seven) > 0 
				|| takens.Count(i => NM.Card.Get(i).Rank == (int)NM.Ranks.Six) > 0)
			{
				res += benefit.PrimieraCard;
			}
			
			// Track cardinality
			res += CountCardsInHand(playedCard.Rank) * benefit.Cardinality;
			
			// Track pairing
			res += Pairing(playedCard, takens) * benefit.Pairing;
			
			// Protect gold seven
			
			if (takens.Contains(goldSeven.Id) ||
			    takens.Contains(goldKing.Id))
			{
				res += benefit.TableGoldSeven;
			}
			
			if (playedCard.Equals(goldSeven) ||
			    playedCard.Equals(goldKing))
			{
				res += benefit.HandGoldSeven;
			}

			// Napola points count only while the gold ace is unplayed or was played by this player
			// or the partner; if an opponent played it, they are dropped.
			if (playedGoldAce != null)
			{
				// Track Napola.
				if (playedGoldAce.player == history.CurrentPlayerIndex 
				    || playedGoldAce.player == partner)
				{
					if (playedCard.Rank <= (int)NM.Ranks.Three || 
					takens.Count(t => NM.Card.Get(t).Rank <= (int)NM.Ranks.Three) > 0)
					{
						res += PossibleNapolaPoints(c, takens) * benefit.Napola;
					}
				}
			}
			else
			{
				if (playedCard.Rank <= (int)NM.Ranks.Three || 
				    takens.Count(t => NM.Card.Get(t).Rank <= (int)NM.Ranks.Three) > 0)
				{
					res += PossibleNapolaPoints(c, takens) * benefit.Napola;
				}
			}
		
			return res;
		}

		/// <summary>
		/// Scores laying a card down without capture. The inverted cardinality term is zero when
		/// CountCardsInHand gives 1, adds one Cardinality for 0 and subtracts one for 2.
		/// </summary>
		protected override float EvaluatePointsSingleCard( int playedCard )
		{
			float res = 0;
			var card = NM.Card.Get(playedCard);
			
			// Track cardinality inverted
			res += (1 - CountCardsInHand(card.Rank)) * benefit.Cardinality;
			
			if (card.IsGold)
			{
				res -= benefit.GoldCard;
			}
			
			// Track scopa risk
			int sum = card.Rank + 1;
			foreach( int t in table.Cards ){
				sum += NM.Card.Get(t).Rank + 1;
			}
			
			if (sum <= 10)
			{
				res -= benefit.GiveScopa;
			}
			
			// Calculate seven bonus
			if ((this.IsCaptured(goldSeven.Id) && card.Rank == (int)NM.Ranks.Seven)
			    || (this.IsCaptured(goldKing.Id) && card.Rank == (int)NM.Ranks.King))
			{
				res += benefit.Seven;
			}
			
			if ((this.IsCaptured(goldTwo.Id) && card.Rank == (int)NM.Ranks.Two)
			    || (this.IsCaptured(goldThree.Id) && card.Rank == (int)NM.Ranks.Three))
			{
				res += benefit.LowerCard;
			}
			
			// Calculate napola bonus
			if (playedGoldAce != null)
			{
				if (playedGoldAce.player == history.CurrentPlayerIndex 
				    || playedGoldAce.player == partner)
				{
					if (card.Rank <= (int)NM.Ranks.Three)
					{
						res -= benefit.Napola;
					}
				}
			}
			else
			{
				if (card.Rank <= (int)NM.Ranks.Three)
				{
					res -= benefit.Napola;
				}
			}
			
			return res;
		}
		
		#region IMoveEvaluator implementation

		public override float CalculateRisk (Move move)
		{
			var playedCard = NM.Card.Get(move.Card);
			var list = state.Table.Cards;
			
			float evaluation = 0;
			
			bool hasGold = list.Count(t => NM.Card.Get(t).IsGold) > 0;
			
			float localRisk = 0;
			
			foreach (var card in list)
			{
				if (NM.Card.Get(card).IsGold)
					localRisk += this.RiskLosingCard(card, list);
			}
			
			if (hasGold)
			{
				evaluation += localRisk * benefit.GoldCard;
			}
			
			// Providing scope risk
			if (list.Count == 1)
			{
				evaluation += this.RiskLosingCard(list.First(), list) * benefit.GiveScopa;
			}
			else
			{
				int sum = 0;
				foreach( int t in list ){
					sum += NM.Card.Get(t).Rank + 1;
				}
				
				// sum - 1 turns the face-value total back into a rank: table ranks 2 and 3 total 3
				// + 4 = 7, so rank 6 is queried. An empty table also reaches here with sum 0,
				// passing rank -1.
				if (sum <= 10)
				{
					evaluation += this.RiskLosingCardByRank(sum-1, list) * benefit.GiveScopa;
				}
			}
			
			// Evaluate lower card risk
			if ((!IsCaptured(goldTwo.Id) && list.Count(t => NM.Card.Get(t).Rank == (int)NM.Ranks.Two) > 0) ||
			    (!IsCaptured(goldThree.Id) && list.Count(t => NM.Card.Get(t).Rank == (int)NM.Ranks.Three) > 0)) {
				evaluation += benefit.LowerCard;
			}
			
			return evaluation;
		}

		#endregion

		/// <summary>
		/// Calculate points assigned to the use of an ace
		/// </summary>
		/// <param name="card">The played card.</param>
		/// <returns>Points assigned to the ace usage</returns>
		private float AceUsage(NM.Card card, List<int> takens)
		{
			// Track ace usage
			float res = 0;
			
			bool isAce = card.Rank == (int)NM.Ranks.Ace;
			
			// With no aces played the weight is AceTakesAll; with two played it is AceTakesAll /
			// 2. The guard avoids dividing by zero.
			float giveScopaMultiplier = playedAces <= 0 ? benefit.AceTakesAll : (1f/playedAces) * benefit.AceTakesAll;
			
			if (isAce)
			{
				if (hand.Cards.Count > 1)
					res -= giveScopaMultiplier;
				
				// Capturing fewer than four cards costs NoAce plus Capture, which also cancels the
				// base Capture added in EvaluatePoints; four or more adds the multiplier.
				res += takens.Count < 4 ?
					-(benefit.NoAce + benefit.Capture) : giveScopaMultiplier;
				
				if (takens.Contains(goldSeven.Id) ||
				    takens.Contains(goldKing.Id) || 
				    takens.Contains(goldTwo.Id) || 
				    takens.Contains(goldThree.Id))
				{
					res += giveScopaMultiplier * 2;
				}
				
				if (takens.Count(t => NM.Card.Get(t).IsGold) > 0 ||
				    takens.Count(t => NM.Card.Get(t).Rank == (int)NM.Ranks.Seven) > 0 ||
				    takens.Count(t => NM.Card.Get(t).Rank == (int)NM.Ranks.King) > 0)
				{
					res += giveScopaMultiplier / 2;
				}
			}
			else if (haveAce)
			{
				if (this.table.Cards.Contains(goldSeven.Id) ||
				    this.table.Cards.Contains(goldKing.Id) || 
				    this.table.Cards.Contains(goldTwo.Id) || 
				    this.table.Cards.Contains(goldThree.Id))
				{
					res -= benefit.Capture;
				}
				else {
					res += benefit.Capture;
				}
			}
			
			
			return res;
		}

	}
}
