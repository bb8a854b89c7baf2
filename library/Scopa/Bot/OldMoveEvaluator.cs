using System;
using System.Collections.Generic;
using System.Linq;
using Scopa.Logic;

namespace Scopa.Bot
{
    /// <summary>
    /// Heavily weighted algorithm used in old release of the game.
    /// </summary>
    public class OldMoveEvaluator : MoveEvaluator
    {
        /// <summary>
        /// Build a new evaluator
        /// </summary>
        /// <param name="state">State</param>
        /// <param name="benefit">Weighting factors</param>
       public OldMoveEvaluator(GameState state, BenefitPoints benefit) : base(state, benefit, null){}

       #region old methods
        /// <summary>
        /// Evaluate a move, giving more importance to some cards
        /// </summary>
        /// <param name="c"></param>
        /// <param name="takens"></param>
        /// <returns></returns>
        protected override float EvaluatePoints(int c, List<int> takens)
        {
            Card card = Card.Get(c);
            float points = 1;

            bool aceTakesAll = state.GameMode.AceTakesAll && card.Rank.Equals((int)Ranks.Ace);
            if (aceTakesAll)
            {
                // Here the ace's score is replaced, not added to. Only a capture of more than
                // three cards earns benefit.AceTakesAll, smaller ones score 0, and the sweep bonus
                // is skipped.
                points = takens.Count > 3 ? benefit.AceTakesAll : 0;
            }
            else if (WillBeScopa(c,takens))
            {
               points += benefit.TakeScopa;
            }

            // In gold-king mode the gold king is weighted like the gold seven.
            if (takens.Contains(goldSeven.Id) || (state.GameMode.GoldKing && takens.Contains(goldKing.Id)))
            {
               points += benefit.TableGoldSeven;
            }

            //In the classic game, gold Seven is a primiera card
            //and is is more difficult to use it
            if (card.Equals(goldSeven) || (state.GameMode.GoldKing && card.Equals(goldKing)))
            {
               points += benefit.HandGoldSeven;
            }

            if (state.GameMode.Napola)
            {
               points += PossibleNapolaPoints(c, takens);
            }


            // For each gold card to be taken
            if (card.IsGold || takens.Count(i => Card.Get(i).IsGold) > 0)
                points += benefit.GoldCard;

            // For each primiera card to be taken
            if (card.Rank.Equals((int)Ranks.Seven) || card.Rank.Equals((int)Ranks.Six) || takens.Count(i => Card.Get(i).Rank.Equals((int)Ranks.Seven)) > 0 ||
                takens.Count(i => Card.Get(i).Rank.Equals((int)Ranks.Six)) > 0)
                points += benefit.PrimieraCard;

            return points;
        }

        protected override float EvaluatePointsSingleCard(int playedCard)
        {
            float points = 0f;
            Card card = Card.Get(playedCard);
            int[] remainingCards = Card.AllCardsId.Where(c => Card.Get(c).Rank.Equals(card.Rank)).Except(new int[] { playedCard }).ToArray();
            int cardsWithTheSameRankCaptured = 0;

            //Don't play gold cards or 7s, nor the king in gold king mode
            if (card.IsGold || (card.Rank.Equals((int)Ranks.Seven) || (state.GameMode.GoldKing && card.Rank.Equals((int)Ranks.King))))
            {
                // This early return gives -1 to gold cards, sevens and gold-mode kings, whatever
                // the table or hand.
                return -1f;
            }


            // While defending a napola, an ace, two or three costs 3 minus the current napola
            // points when that is under 3, and nothing otherwise. When not defending, it costs 1.
            if (state.GameMode.Napola && card.Rank <= 2)
            {
                if (DefendingNapola())
                {
                    int napolaPoints = CurrentNapolaPoints();
                    if (napolaPoints < 3)
                        return napolaPoints - 3;
                    return 0;
                }
                else
                    return -1;
            }

            // Counts how many other cards of the same rank are already captured.
            foreach (int v in remainingCards)
            {
                cardsWithTheSameRankCaptured += IsCaptured(v) ? 1 : 0;
            }



            bool belowFive = true;
            if(card.Rank < 3 && state.GameMode.Napola)
                belowFive = false;

            else 
                foreach (int iteratingOnTableCard in state.Table.Cards)
                {
                    Card iteratingOnTableCardNumeric = Card.Get(iteratingOnTableCard);
                    if (iteratingOnTableCardNumeric.Rank <= 5) //se la carta in considerazione è maggiore di 5 (---> ==6,7) non mi interessa.
                    {
                        // This sums zero-based ranks, not values: a three (rank 2) beside a six
                        // (rank 5) gives 7. Any such pair under 10, with at most two same-rank
                        // cards captured, clears belowFive.
                        int cardSum = card.Rank + iteratingOnTableCardNumeric.Rank;
                        if (cardSum < 10 && cardsWithTheSameRankCaptured <= 2)
                        {
                            belowFive = false;
                        }
                    }
                }

            int[] rankCounts = new int[10]; //remeber: first element 0! (rank 0 ^^) 
            int mostPresentRank = -1;
            int mostPresentNumber = -1;
            //count cards in your hand:
            foreach (int card_number in state.ZoneById(state.CurrentPlayer.Id).Cards)
            {
                Card numericCard = Card.Get(card_number);
                // rankCounts is indexed by rank 0 to 9. Because of the strict >, the rank that
                // first reaches the highest count wins a tie.
                rankCounts[numericCard.Rank]++;
                if (rankCounts[numericCard.Rank] > mostPresentNumber)
                {
                    mostPresentNumber = rankCounts[numericCard.Rank];
                    mostPresentRank = numericCard.Rank; 
                }
            }

            // Only a card of the most common rank in hand scores 1: a value of five or less when
            // belowFive holds, otherwise seven or more. This method never returns more than 1.
            if (card.Rank == mostPresentRank)
            {
                if (belowFive)
                {
                    points += (card.Rank >= 5 ? 0 : 1);
                }
                else
                {
                    points += (card.Rank <= 5 ? 0 : 1);
                }
            }

            return points;
        }
       #endregion


       #region new methods
        /// <summary>
        /// Calculate the risk to lose cards for a given move.
        /// Calculate risk for gold and primiera cards only
        /// </summary>
        /// <param name="move">Move to evaluate</param>
        /// <returns>A number representing the risk, it's negative by definintion</returns>
        public override float CalculateRisk(Move move)
        {
            Card playedCard = Card.Get(move.Card);
            float risk = 0f;
            List<int> cardsOnTable = this.state.Table.Cards;

            // On an empty table only an ace in ace-takes-all mode scores: 1 if it captures, 2 if
            // not. Every other card scores 0.
            if (cardsOnTable.Count == 0) //TABLE EMPTY
            {
                if (playedCard.Rank.Equals((int)Ranks.Ace) && state.GameMode.AceTakesAll)
                {
                    return move.Takens.Count != 0 ? 1 : 2;
                }
                return 0f;
            }
            // A move that captures nothing adds 1. These risks are not multiplied by benefit
            // weights.
            if (move.Takens.Count == 0) risk++;
            risk += RiskLosingCard(goldSeven.Id, cardsOnTable);
            if (state.GameMode.GoldKing)
            {
                risk += RiskLosingCard(goldKing.Id, cardsOnTable);
            }
            //Add points if the played card can make opponent get a Scopa

            // If there is only one card on the table and I am going to take it, the risk is high
            if (cardsOnTable.Count == 1)
                risk += RiskLosingCard(cardsOnTable.First(), cardsOnTable);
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
                  risk += RiskLosingCardByRank(sum - 1, cardsOnTable);
            }
            
            // If 7's sum is already 3, don't play 4s
            risk += SumOfSeven();

            //If I got lots of low cards(1,2,3), don't play high cards(7,6)
            risk += LowCardsTaken(cardsOnTable);

            //Calculating risk for muling cards
            risk += MuleCard(move.Card, move.Takens);

            return risk;
        }
        #endregion
    }
}
