using System;
using System.Collections.Generic;
using System.Linq;
using Scopa.Logic;

namespace Scopa.Bot
{
   /// <summary>
   /// Heuristic algorithm to choose the best move.
   /// </summary>
   public class ClassicMoveEvaluator : MoveEvaluator
   {
      public ClassicMoveEvaluator (GameState state, BenefitPoints benefit, GameHistory history) : base(state, benefit, history) {}

      /// <summary>
      /// The gold and primiera bonuses are added once, however many such cards are involved.
      /// </summary>
      protected override float EvaluatePoints(int c, List<int> takens)
      {
         Card card = Card.Get(c);
         float points = benefit.Capture;

         if (WillBeScopa(c, takens))
         {
            points += benefit.TakeScopa;
         }

         if (takens.Contains(goldSeven.Id))
         {
            points += benefit.TableGoldSeven;
         }

         //In the classic game, gold Seven is a primiera card
         //and is is more difficult to use it
         if (card.Equals(goldSeven))
         {
            points += benefit.HandGoldSeven;
         }

         // For each gold card to be taken add benefit
         if (card.IsGold || takens.Count(i => Card.Get(i).IsGold) > 0)
            points += benefit.GoldCard;

         // For each primiera card to be taken add benefit
         if (card.Rank.Equals((int)Ranks.Seven) || card.Rank.Equals((int)Ranks.Six) || takens.Count(i => Card.Get(i).Rank.Equals((int)Ranks.Seven)) > 0 ||
             takens.Count(i => Card.Get(i).Rank.Equals((int)Ranks.Six)) > 0)
            points += benefit.PrimieraCard;

         // Hoard cards by rank
         points += CountCardsInHand(card.Rank) * benefit.Cardinality;

         points += Pairing(card, takens) * benefit.Pairing;

         // If I capture I must avoid to give a Scopa opportunity to the opponent
         List<int> cardsNotTaken = table.Cards.Except(takens).ToList();
         // Leftover cards count at rank + 1. Above 10, no single card can capture them all, so the
         // capture earns benefit.Capture a second time. A 4 and a 7 left behind sum to 11.
         int sum = 0;
         foreach (var notTaken in cardsNotTaken)
         {
            sum += Card.Get(notTaken).Rank + 1;
         }
         if (sum > 10)
         {
            points += benefit.Capture;
         }
         return points;
      }

      protected override float EvaluatePointsSingleCard(int playedCard)
      {
         float points = 0f;
         Card card = Card.Get(playedCard);

         //Side effect to reduce the number of cards of the same rank in the hand
         points += CountCardsInHand(card.Rank) * benefit.Cardinality;

         //Copy of all the remaining cards but the playedCard
         int[] remainingCards = Card.AllCardsId.Where(c => Card.Get(c).Rank.Equals(card.Rank)).Except(new int[] { playedCard }).ToArray();
         int cardsWithTheSameRankCaptured = 0;

         //Add penalty for playing a Gold Card, or a 7 while the gold 7 has not been taken yet
         if (card.IsGold || (card.Rank.Equals((int)Ranks.Seven) && !IsCaptured(goldSeven.Id)))
         {
            // Any seven is penalised for as long as the gold seven is uncaptured.
            points -= benefit.GoldCard;
         }

         // Risk of letting go Scopa, calculate the sum of all points in the table plus the played card.
         // If the indicator is below or equal 10, there is the risk to let go a Scopa.
         int cardsValueSum = card.Rank + 1;
         foreach (var c in table.Cards)
         {
            cardsValueSum += Card.Get(c).Rank + 1;
         }

         // The played card stays on the table, so it counts in the sum. A 2 and a 3 on the table
         // plus a played 4 give 9, which one card could sweep.
         if (cardsValueSum <= 10)
         {
            points -= benefit.GiveScopa;
         }
         return points;
      }

      /// <summary>
      /// Calculate the risk to lose cards for a given move.
      /// Calculate risk for gold and primiera cards only
      /// </summary>
      /// <param name="move">Move to evaluate</param>
      /// <returns>A number representing the risk, it's negative by definintion</returns>
      public override float CalculateRisk(Move move)
      {
         float risk = 0f;
         List<int> cardsOnTable = this.state.Table.Cards;

         bool gold = cardsOnTable.Count(t => Card.Get(t).IsGold) > 0;

         //If there is the gold card and I am going to lose it, the risk is really high
         float losingCardRisk = 0;
         foreach (var t in cardsOnTable)
         {
            var card = Card.Get(t);
            if (card.IsGold)
            {
               losingCardRisk += RiskLosingCard(t, cardsOnTable);
            }
         }
         if (gold)
         {
            risk += losingCardRisk * benefit.GoldCard;
         }

         //Add points if the played card can make opponent get a Scopa
         if (cardsOnTable.Count == 1)
         {
            // If there is only one card on the table and I am going to take it, the risk is high
            risk += RiskLosingCard(cardsOnTable.First(), cardsOnTable) * benefit.GiveScopa;
         }
         else
         {
            //Calculate the sum of all points in the table plus the played card.
            //If the indicator is below or equal than 10 it means that there is
            //the risk to get captured
            int sum = 0;
            foreach (var t in cardsOnTable)
            {
               sum += (Card.Get(t).Rank + 1);
            }

            if (sum <= 10)
            {
               // sum - 1 turns the table's total value into the zero-based rank of a card that
               // could capture every card at once. Values 3 and 4 give 7, which is rank 6.
               risk += RiskLosingCardByRank(sum - 1, cardsOnTable) * benefit.GiveScopa;
            }
         }
         return risk;
      }
   }
}
