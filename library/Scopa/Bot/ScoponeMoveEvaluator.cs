using System;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Linq;

using Scopa.Logic;

namespace Scopa.Bot
{
	public class ScoponeMoveEvaluator: MoveEvaluator
	{
        public ScoponeMoveEvaluator (GameState state, BenefitPoints benefit, GameHistory history):
            base (state, benefit, history)
        {
        }

        protected override float EvaluatePoints (int c, List<int> takens)
		{
			float reward = benefit.Capture;
			Card card = Card.Get (c);

			if (WillBeScopa (c, takens)) {
				reward += benefit.TakeScopa;
			}

			if (card.IsGold || takens.Count (i => Card.Get (i).IsGold) > 0) {
				reward += benefit.GoldCard;
			}

			// The sevens and sixes count for primiera. The bonus is added once, however many such cards
			// are involved.
			if (card.Rank.Equals ((int)Ranks.Seven) || card.Rank.Equals ((int)Ranks.Six) || takens.Count (i => Card.Get (i).Rank.Equals ((int)Ranks.Seven)) > 0 || takens.Count (i => Card.Get (i).Rank.Equals ((int)Ranks.Six)) > 0) {
				reward += benefit.PrimieraCard;
			}

			// This multi-card capture bonus is kept apart from the Pairing() score below. Its sign
			// depends on the dealer's team.
			if (takens.Count > 1) {
				if (dealerTeam == true) {
					reward += benefit.Pairing;
				} else {
					reward -= benefit.Pairing;
				}
			}

			// Assegno punteggio in base a eventuali coppie
			reward += Pairing (card, takens) * benefit.Pairing;

			// Game of Seven
			reward += GameOfSeven (card, takens);

			if (takens.Contains (goldSeven.Id)) {
				reward += benefit.TableGoldSeven;
			}
			if (card.Equals (goldSeven)) {
				reward += benefit.HandGoldSeven;
			}

			// distribuisco punteggio in base alle carte lasciate sul tavolo
			var leaveds = table.Cards.Except (takens).ToList ();
			int tot = 0;

			foreach (var leaved in leaveds) {
				tot += Card.Get (leaved).Rank + 1;
			}

			// Leftover cards worth more than 10 can't be swept by a single card. For example, a 6
			// and a 5 make 11.
			if (tot > 10) {
				reward += benefit.Capture;
			}
			return reward;
		}

        protected override float EvaluatePointsSingleCard(int playedCard)
		{
			float reward = 0;
			Card card = Card.Get (playedCard);

			// la presenza di carte nella mano dell'avversario diminuisce punteggio
			reward += CountCardsInHand (card.Rank) * benefit.Cardinality;

			if (playerIndex == 0) {
				if (history.playerHands [0].Count < 5) {
					// nella parte della patita dove il dealer non ha più carte, incide più il punteggio delle carte in base alla loro dimensione (carte piccole prima)
					if (card.Rank < 5) {
						reward += benefit.LowerCard;
					}
				}
			}
            // carta d'oro
            if (card.IsGold == true) {
				reward -= benefit.GoldCard;
			}

			// sto buttando un 7?
			var playsSeven = card.Rank == (int)Ranks.Seven;
			var holdsGoldSeven = hand.Cards.Contains (goldSeven.Id);

			// A hand of five or more cards means the first half of the hand.
			if (history.playerHands [history.CurrentPlayerIndex].Count >= 5) {

				if (playsSeven == true) {
					// peso maggiormente la mano del dealer, per questo penalizzo maggiormente se butto il 7
					if (holdsGoldSeven == true) {
						reward += benefit.Seven;

						if (playsSeven == true)
							reward -= benefit.Seven;

					} else {
						var whoplayedlast = WhoPlayedLast ((int)Ranks.Seven);

						if (history.playerHands [0].Count < 5) {
							// ho buttato il 7 ma è giocata dal compagno?
							if (whoplayedlast == partner || whoplayedlast == history.CurrentPlayerIndex) {
								reward += benefit.Seven;
							}
						}
					}
				}
			} else {
				// ultima parte della patita, dove il dealer non ha più carte in mano

				// ho buttato il 7!? si potrebbe però fare giocare il compagno
				if (playsSeven == true) {
					reward -= benefit.Seven;
				}
			}
			// butto via carta che potrebbe dare scopa? (varianti: se in questo modo non posso poi fare scopa, oppure se nem anche avversario può farla
			int score = card.Rank + 1;
			foreach (var tcard in table.Cards) {
				score += Card.Get (tcard).Rank + 1;
			}

			// The total includes the played card and every card on the table. A total of 10 or
			// less can be taken by one card, whose value is at most 10. For example, playing a 4
			// onto a 2 and a 3 gives 9, which is penalised.
			if (score <= 10) {
				reward -= benefit.GiveScopa;
			}
			return reward;
		}

		public override float CalculateRisk (Move move)
		{
			float risk = 0f;
			List<int> remainingCards = state.Table.Cards;

			bool hasGoldOnTable = remainingCards.Count (t => Card.Get (t).IsGold) > 0;

			// controllo se ho lasciato carte d'oro sul tavolo
			float goldRisk = 0;
			foreach (var card in remainingCards) {
				Card c = Card.Get (card);
				if (c.IsGold) {
					goldRisk += RiskLosingCard (card, remainingCards);
				}
			}
			if (hasGoldOnTable) {
				risk += goldRisk * benefit.GoldCard;
			}

			// controllo se rimangono carte sole in tavola
			if (remainingCards.Count == 1) {
				risk += RiskLosingCard (remainingCards.First (), remainingCards) * benefit.GiveScopa;
			} else {
				// calcolo il punteggio del tavolo
				int score = 0;
				foreach (var card in remainingCards) {
					score += Card.Get (card).Rank + 1;
				}
				// se sono sotto 10 esiste sicuramente una combinazione, ipotizzo sia da 10 punti
				if (score <= 10) {
					// Score minus one turns the table's total value back into a zero-based rank.
					// For example, a 3 and a 4 make 7, which is rank 6, a seven.
					risk += RiskLosingCardByRank (score - 1, remainingCards) * benefit.GiveScopa;
				}
			}

			return risk;
		}
	}
}
