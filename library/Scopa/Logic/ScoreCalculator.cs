/*
 * Scores a two-team Scopa hand. CalculateGameScore builds one TeamScore per team from its scope
 * and captured zones, then CalculateTotalScores turns both into points. Card IDs are resolved
 * through Card.Get, and primiera and napola both depend on sorted card IDs. The Calculate*
 * variants of the napola and primiera helpers return plain numbers, where the Get* variants return
 * the cards themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Scopa.Logic
{
	[Serializable()]
    public class ScoreCalculator : IScoreCalculator
    {
        /// <summary>
        /// The constructor is private, so the only way to get an instance is GetScoreCalculator,
        /// which returns a new one each time.
        /// </summary>
        private ScoreCalculator()
        {
        }

        public static IScoreCalculator GetScoreCalculator()
        {
            return new ScoreCalculator();
        }

        public GameScore CalculateGameScore(GameState gameState)
        {
            // Index 0 is always team 0 (Scope0/Captured0) and index 1 is team 1, and
            // CalculateTotalScores relies on that order.
            TeamScore[] teamScores = new TeamScore[]{ CalculateTeamScore(gameState.Scope0, gameState.Captured0), CalculateTeamScore(gameState.Scope1, gameState.Captured1) };
            return new GameScore
                                  {
                                      teamScores = teamScores,
                                      TotalScores = CalculateTotalScores(teamScores, gameState)
                                  };
        }

        private int[] CalculateTotalScores(TeamScore[] team, GameState state)
        {
            int[] scores = new int[] { 0, 0 };

            for (int i = 0; i < scores.Length; i++)
            {
                // Each scopa is worth one point; the comparisons below are strict, so a team needs
                // 21 or more cards, or 6 or more golds, to earn those points.
                scores[i] = team[i].Scope.Length;
                scores[i] += team[i].Cards.Length > 20 ? 1 : 0;
                scores[i] += team[i].GoldSeven ? 1 : 0;
                scores[i] += team[i].Golds.Length > 5 ? 1 : 0;
                if (state.GameMode.Napola)
                {
                    if (team[i].Napola != null)
                        scores[i] += team[i].Napola.Length >= 3 ? team[i].Napola.Length : 0;
                }
                if (state.GameMode.GoldKing)
                {
                    scores[i] += team[i].GoldKing ? 1 : 0;

                }
            }
            // determine Primiera winner
            if (team[0].Primiera != null && team[1].Primiera != null)
            {
                int[] primieraScores = new int[]{ 0, 0 };
                for (int i = 0; i < 2; i++)
                {
                    foreach (int cardId in team[i].Primiera)
                        primieraScores[i] += Card.Get(cardId).PrimieraValue;
                }
                // If the sums are tied, neither team gets the primiera point. If either team lacks
                // a card in some suit, its Primiera is null and nobody gets the point.
                if (primieraScores[0] != primieraScores[1])
                {
                    int primieraWinner = primieraScores[0] > primieraScores[1] ? 0 : 1;
                    scores[primieraWinner]++;
                }
            }
            return scores;
        }

        public TeamScore CalculateTeamScore(Zone scope, Zone captured)
        {
            int numberOfScope = scope.Cards.Count;
            // Union removes duplicate IDs, so a card present in both zones is counted once in
            // Cards, Golds and the other totals.
            List<int> allCardsId = captured.Cards.Union(scope.Cards).ToList();
            return new TeamScore
                                  {
                                      Scope = scope.Cards.ToArray(),
                                      Cards = allCardsId.ToArray(),
                                      GoldSeven = allCardsId.Count(c =>
                                          Card.Get(c).IsGold &&
                                          Card.Get(c).Rank.Equals((int)Ranks.Seven)) == 1,
                                      Golds = allCardsId.Where(c =>
                                          Card.Get(c).IsGold).ToArray(),
                                      Primiera = GetPrimieraIds(allCardsId.ToList()),
                                      Napola = GetNapolaIds(allCardsId),
                                      GoldKing = allCardsId.Count(c =>
                                          Card.Get(c).IsGold &&
                                          Card.Get(c).Rank.Equals((int)Ranks.King)) == 1,
                                  };
        }

        public int[] GetNapolaIds(List<int> cards)
        {
            List<int> goldIds = cards.Where(i =>
                                Card.Get(i).IsGold).ToList();
            // Sorting lets the loop below walk the gold IDs in order from GoldAce, stepping one ID
            // at a time. With gold ace, 2, 3 and 5, the run stops at 5 and the three IDs are
            // returned.
            goldIds.Sort();
            List<int> napola = new List<int>();
            Card expected = Card.GoldAce;

            // per ogni oro controlla se può fare parte della napola
            foreach (int anId in goldIds)
            {
                if (Card.Get(anId).Equals(expected))
                {
					expected = Card.Get(expected.Id+1);
                    napola.Add(anId);
                }
                else
                {
                    break;
                }
            }
            // A run shorter than three counts as no napola and gives null, not an empty array.
            return napola.Count >= 3 ? napola.ToArray() : null;
        }
        public int CalculateNapola(List<int> cards)
        {
            List<int> goldIds = cards.Where(i => Card.Get(i).IsGold).ToList();
            goldIds.Sort();
            int napola = 0;
            bool hasNapola = false;
            Card expected = Card.GoldAce;

            // per ogni oro controlla se può fare parte della napola
            foreach (int anId in goldIds)
            {
                if (Card.Get(anId).Equals(expected))
                {
					expected = Card.Get(expected.Id + 1);
                    napola++;
                    // The count keeps growing past three; for example, a run of five returns 5.
                    if (napola == 3)
                        hasNapola = true;
                }
                else
                {
                    break;
                }
            }
            return hasNapola ? napola : 0;
        }

        public int[] GetPrimieraIds(List<int> cards)
        {
            // ordina le carte
            cards.Sort();
            List<int> primiera = new List<int>();
            for (int i = 0; i < 4; i++)
            {
                // prende le carte del seme
                List<int> cardInSuit = cards.Where(c => Card.Get(c).Suit.Equals(i)).ToList();
                int suitCount = cardInSuit.Count;
                if (suitCount > 0)
                {
                    primiera.Add(GetPrimieraCardIdBySuit(cardInSuit));
                    // toglie le carte di quel seme
                    cards.RemoveRange(0, suitCount);
                }
                else
                {
                    // Missing any of the four suits means no primiera, signalled by null.
                    return null;
                }
            }
            return primiera.ToArray();
        }

        public int CalculatePrimiera(List<int> cards)
        {
            int primieraToBeStored = 0;
            bool hasPrimiera = true;
            // ordina le carte
            cards.Sort();
            for (int i = 0; i < 4; i++)
            {
                // prende le carte del seme
                List<int> cardInSuit = cards.Where(c => Card.Get(c).Suit.Equals(i)).ToList();
                int suitCount = cardInSuit.Count;
                if (suitCount > 0)
                {
                    primieraToBeStored += GetPrimieraValueBySuit(cardInSuit);
                    // toglie le carte di quel seme
                    cards.RemoveRange(0, suitCount);
                }
                else
                {
                    hasPrimiera = false;
                    break;
                }
            }
            // The result is -1 when a suit is missing, so it can be told apart from a real total.
            return hasPrimiera ? primieraToBeStored : -1;
        }

        /// <summary>
        ///   Metodo ausiliario per GetPrimieraIds
        /// </summary>
        private int GetPrimieraCardIdBySuit(List<int> cards)
        {
            int primieraValue = -1;
            int primieraCardId = -1;
            foreach (int cId in cards)
            {
				Card c = Card.Get(cId);
                // The comparison is strict, so on equal PrimieraValue the first card in list order
                // is kept. An empty list returns -1, but callers only pass non-empty suits.
                if (c.PrimieraValue > primieraValue)
                {
                    primieraValue = c.PrimieraValue;
                    primieraCardId = c.Id;
                }
            }
            return primieraCardId;
        }

        private int GetPrimieraValueBySuit(List<int> cards)
        {
            // The -1 start means any real PrimieraValue replaces it; the result is the highest
            // value in the suit.
            int primieraValue = -1;
            foreach (int cId in cards)
            {
                Card c = Card.Get(cId);
                if (c.PrimieraValue > primieraValue) 
                    primieraValue = c.PrimieraValue;
            }
            return primieraValue;
        }
    }
}
