using System;
using System.Collections.Generic;
using System.Linq;
using Scopa.Logic;

namespace Scopa.Bot.MCTS
{
    /// <summary>
    /// Information Set Scopa bot state
    /// </summary>
    public class ISScopaBotState : IBotState
    {
        private Card goldSeven = Card.Get((int)Ranks.Seven, Suits.Golds);
        private Card goldKing = Card.Get((int)Ranks.King, Suits.Golds);
        private Card goldTwo = Card.Get((int)Ranks.Two, Suits.Golds);
        private Card goldThree = Card.Get((int)Ranks.Three, Suits.Golds);
        protected Game game;
        private IMCTSSimulation simulation;
        public ISScopaBotState(Game game, IMCTSSimulation simulation)
        {
            this.game = game;
            this.simulation = simulation;
        }

        //Gets the actions you can do this turn
        public List<IBotMove> GetAvailableMoves(int iterations)
        {
            // Moves are built only for the player whose turn it is, from that player's hand zone.
            Zone z = game.GameState.ZoneById(PlayerToMove());
            List<IBotMove> legalMoves = new List<IBotMove>(z.Cards.Count);
            foreach (int card in z.Cards)
            {
                // Each inner list is one set of table cards the played card can take; a card with
                // no capture becomes a single move that takes nothing.
                List<List<int>> captures = game.GameState.GetPossibilities(card);
                if (captures.Count > 0)
                {
                    //if we can capture
                    foreach (var capture in captures)
                    {
                        //add a new move to our player
                        legalMoves.Add(new ScopaMove()
                        {
                            PlayerId = PlayerToMove(),
                            PlayedCard = card,
                            Takens = new List<int>(capture)
                        });
                    }
                }
                else
                {
                    //add a new move to our player
                    legalMoves.Add(new ScopaMove()
                    {
                        PlayerId = PlayerToMove(),
                        PlayedCard = card,
                        Takens = new List<int>()
                    });
                }
            }
            // The moves are weighted, and when there are more than three only the three highest
            // weights are kept, so the search branches at most three ways here.
            SkewLegalMoves(ref legalMoves, iterations, 3);
            return legalMoves;
        }

        //obtain v value
        private double GetSkewValue(float n, int t)
        {
            // The weight grows with t and levels off towards 1. For example n = 1.5, t = 10 gives
            // 10 / (-1/3 + 10), about 1.03; n = 0.5, t = 10 gives 10 / 11, about 0.91; n = 0.1,
            // t = 10 gives 10 / 19, about 0.53. At t = 1 the weight is n itself.
            return t / ((1f - n) / n + t);
        }

        /// <summary>
        /// The unknown cards are every card that is not in the current player's hand, on the table,
        /// or in either side's captured or scopa piles. They are the opponents' hands plus the
        /// deck.
        /// </summary>
        private List<int> GetUnknownCards()
        {
            GameState gState = game.GameState;
            //all the cards that are in the game
            List<int> allCard = Card.AllCardsId;
            //remove known cards
            Zone scope0 = (gState.CurrentPlayer.Id % 2 == 0) ? gState.Scope0 : gState.Scope1;
            Zone cap0 = (gState.CurrentPlayer.Id % 2 == 0) ? gState.Captured0 : gState.Captured1;
            // (1 - id) % 2 is 0 for odd ids and -1 for even ids, so this always picks the other
            // side's piles.
            Zone scope1 = ((1 - gState.CurrentPlayer.Id) % 2 == 0) ? gState.Scope0 : gState.Scope1;
            Zone cap1 = ((1 - gState.CurrentPlayer.Id) % 2 == 0) ? gState.Captured0 : gState.Captured1;
            Zone player = gState.ZoneById(gState.CurrentPlayer.Id);
            Zone table = gState.Table;
            return allCard.Except(scope0.Cards).Except(cap0.Cards).Except(scope1.Cards).Except(cap1.Cards).Except(player.Cards).Except(table.Cards).ToList();
        }

        private void SkewLegalMoves(ref List<IBotMove> legalMoves, int iterations, int maxLegalMoves)
        {
            SkewLegalMoves(ref legalMoves, iterations);
            if (legalMoves.Count > maxLegalMoves)
            {
                // The sort is descending by weight, so Take keeps the strongest moves.
                legalMoves.Sort(delegate (IBotMove a, IBotMove b)
                {
                    return b.Skew.CompareTo(a.Skew);
                });
                legalMoves = legalMoves.Take(maxLegalMoves).ToList();
            }
        }

        /// <summary>
        /// Every move gets exactly one weight. The first rule that matches adds its weight and
        /// continues, so the order of the checks sets their priority.
        /// </summary>
        private void SkewLegalMoves(ref List<IBotMove> legalMoves, int iterations)
        {
            //obtain v values: 
            double basic = GetSkewValue(1.5f, iterations);
            double important = GetSkewValue(1.2f, iterations);
            double notBad = GetSkewValue(0.5f, iterations);
            double bad = GetSkewValue(0.1f, iterations);
            /*
             * HYPOTHESIS: 
             * - in several stages of the game there are cards whose play would lead to the acquisition of 
             * a certain score. e.g. in Scopone high cards like 2 or 3 score points during scarto, in Scopa 
             * the opposite happens.
             */
            //get card you can not see
            List<int> unknown = GetUnknownCards();
            //we know which move is associated to this action
            //obtain current player zone
            Zone player = game.GameState.ZoneById(PlayerToMove());
            //obtain table sum if needed
            int tableSum = 0;
            //obtain the max sum possible from the table
            game.GameState.Table.Cards.ForEach(t => tableSum += Card.Get(t).Rank + 1);
            // tableSum is the sum of the one-based ranks on the table. A value of 0 means the
            // table is empty.
            foreach (IBotMove move in legalMoves)
            {
                //card played
                Card playedCard = Card.Get(move.PlayedCard);
                //we hope that the skew can have an empirical scientific impact on 
                //the choice of the best move the bot can do.
                move.Skew = 0;
                // On an empty table in Scopone, holding a pair is preferred, and leading a gold
                // card is weighted with bad.
                if (game.GameState.GameMode.Scopone && tableSum == 0)
                {
                    //if you are playing scopone and you start to put the card on the table
                    //the best strategy during here is to keep your table completly clean and 
                    //try to eat the cards during this stage.
                    //if in scopone you hold cards of equal rank (x,x) put one on the table
                    int c = player.Cards.Count(t => Card.Get(t).Rank == playedCard.Rank);
                    if (c >= 2)
                    {
                        move.Skew += basic;
                        continue;
                    }
                    //disable gold cards
                    if(playedCard.IsGold)
                    {
                        move.Skew += bad;
                        continue;
                    }
                }
                //if you are close to make your script do it
                if (game.GameState.WillBeScopa(move.PlayedCard, move.Takens))
                {
                    move.Skew += basic;
                    continue;
                }
                //always take 7 when possible
                if (playedCard.Equals(goldSeven) || move.Takens.Contains(goldSeven.Id))
                {
                    //if the player is taking card
                    if (move.Takens.Count > 0)
                    {
                        move.Skew += basic;
                        continue;
                    }
                    //if we did not try to take the card, just score the move lower
                    move.Skew += bad;
                    continue;
                }
                if(game.GameState.GameMode.GoldKing)
                {
                    //always take king when possible
                    if (playedCard.Equals(goldKing) || move.Takens.Contains(goldKing.Id))
                    {
                        //if the player is taking card
                        if (move.Takens.Count > 0)
                        {
                            move.Skew += basic;
                            continue;
                        }
                        //if we did not try to take the card, just score the move lower
                        move.Skew += bad;
                        continue;
                    }
                }
                if (game.GameState.GameMode.Napola)
                {
                    // In Napola the gold two is always weighted basic, whether it captures or is
                    // left on the table.
                    if (playedCard.Equals(goldTwo) || move.Takens.Contains(goldTwo.Id))
                    {
                        //always play with 2 to not block until the end napola
                        move.Skew += basic;
                        continue;
                    }
                    else if (playedCard.Equals(goldThree) || move.Takens.Contains(goldThree.Id))
                    {
                        //if we have an honour score our score will increase
                        if (move.Takens.Count > 0)
                        {
                            move.Skew += basic;
                            continue;
                        }
                        //if not set skew to low value as we could use this card to ate other minor
                        move.Skew += bad;
                        continue;
                    }
                }
                /***************
                * Take as much 6 as you can
                * this moves skew is high if we take
                * 6 and 6, is a bit lower if we show to
                * opponent that we can take more than
                * one card
                ***************/
                if (playedCard.Rank == (int)Ranks.Seven || move.Takens.Count(t => Card.Get(t).Rank == (int)Ranks.Seven) > 0)
                {
                    //if the player is taking card
                    if (move.Takens.Count > 0)
                    {
                        move.Skew += basic;
                        continue;
                    }
                    //if we did not take any card
                    move.Skew += important;
                    continue;
                }
                if (playedCard.IsGold)
                {
                    if (move.Takens.Count(t => Card.Get(t).IsGold) > 0)
                    {//important
                        if (move.Takens.Count > 0)
                        {
                            move.Skew += basic;
                            continue;
                        }
                        move.Skew += important;
                        continue;
                    }
                }
                //try to be smart with cards:
                //this operation can be done only if we are playing
                //scopa. this forbids against status of points 
                //if there is something in the table
                int totalSum = tableSum;
                if (totalSum < 10)
                {
                    //add my card only if nothing was taken from the table
                    if (move.Takens.Count == 0)
                        totalSum += playedCard.Rank + 1;
                    else
                        move.Takens.ForEach(t => totalSum -= Card.Get(t).Rank + 1);
                    //if a script was possible
                    if (totalSum > 0 && totalSum <= 10)
                    {
                        //if among unknown cards there are possible script cards
                        if (unknown.Count(c => Card.Get(c).Rank + 1 == totalSum) > 0)
                        {
                            move.Skew += bad;
                            continue;
                        }
                        //else: you can not do script but maybe already discarded
                    }
                }

                //if nothing was triggered, I am not going to do a script and opponents do not have a script
                //this move can be choosen, but in last or useless. Option like playing Cicchetti or Spariglio 
                //will change bot status and make this move more powerful
                move.Skew += notBad;
            }
        }
        
        //Gets the actions you can do this turn
        public List<IBotMove> GetAvailableMoves()
        {
            Zone z = game.GameState.ZoneById(PlayerToMove());
            List<IBotMove> legalMoves = new List<IBotMove>(z.Cards.Count);
            foreach (int card in z.Cards)
            {
                List<List<int>> captures = game.GameState.GetPossibilities(card);
                if (captures.Count > 0)
                {
                    //if we can capture
                    legalMoves.AddRange(FilterPossibilities(card, captures));
                }
                else
                {
                    //add a new move to our player
                    legalMoves.Add(new ScopaMove()
                    {
                        PlayerId = PlayerToMove(),
                        PlayedCard = card,
                        Takens = new List<int>()
                    });
                }
            }
            return legalMoves;
        }

        /// <summary>
        /// When a move hits a priority rule it is returned as the only choice. Otherwise, moves
        /// involving a seven or a gold card are kept. When none of them qualify, all capture moves
        /// are returned.
        /// </summary>
        private List<IBotMove> FilterPossibilities(int c, List<List<int>> possibilities)
        {
            List<IBotMove> captureMoves = new List<IBotMove>();
            List<IBotMove> standard = new List<IBotMove>();
            foreach (var capture in possibilities)
            {
                //add a new move to our player
                captureMoves.Add(new ScopaMove()
                {
                    PlayerId = PlayerToMove(),
                    PlayedCard = c,
                    Takens = new List<int>(capture)
                });
            }
            foreach (var move in captureMoves)
            {
                Card playedCard = Card.Get(move.PlayedCard);
                //if you are close to make your script do it
                if (game.GameState.WillBeScopa(move.PlayedCard, move.Takens))
                {
                    return new List<IBotMove>
                    {
                        move
                    };
                }
                //always take 7 when possible
                if (playedCard.Equals(goldSeven) || move.Takens.Contains(goldSeven.Id))
                {
                    return new List<IBotMove>
                    {
                        move
                    };
                }
                if(game.GameState.GameMode.GoldKing)
                {
                    //always take king when possible
                    if (playedCard.Equals(goldKing) || move.Takens.Contains(goldKing.Id))
                    {
                        return new List<IBotMove>
                        {
                            move
                        };
                    }
                }
                if (game.GameState.GameMode.Napola)
                {
                    //if we have an honour, take it
                    if (playedCard.Equals(goldThree) || move.Takens.Contains(goldThree.Id))
                    {
                        return new List<IBotMove>
                        {
                            move
                        };
                    }
                }
                if (playedCard.Rank == (int)Ranks.Seven || move.Takens.Count(t => Card.Get(t).Rank == (int)Ranks.Seven) > 0)
                {
                    //this is useful to prevent scarts based on no card sum 10
                    //insert a second 6 card on the table so that oppo can't 
                    //put down 10 on the table because there is also 6 needed to 
                    //complete the 11.
                    standard.Add(move);
                    continue;
                }
                //prefer moves involving gold cards
                if (playedCard.IsGold || move.Takens.Count(t => Card.Get(t).IsGold) > 0)
                {
                    standard.Add(move);
                    continue;
                }
            }
            return standard.Count == 0 ? captureMoves : standard;
        }

        /// <summary>
        /// The move's takens list is copied into the PlayCard, so the game never shares the move's
        /// list.
        /// </summary>
        public void DoMove(IBotMove move)
        {
            game.Process(new PlayCard()
            {
                PlayerId = move.PlayerId,
                PlayedCard = move.PlayedCard,
                TakenCards = new List<int>(move.Takens)
            });
        }

        /// <summary>
        /// In Scopa the state is also counted as terminal when twelve cards are held in total,
        /// which is the hand size at the start of a round.
        /// </summary>
        public bool IsTerminalState()
        {
            if (game.GameState.GameMode.Scopone)
            {
                return game.GameState.FinishedGame;
            }
            else
            {
                //check cards of everyone
                int cards = 0;
                foreach (var player in game.GameState.Players)
                {
                    List<int> pCards = game.GameState.ZoneById(player.Id).Cards;
                    cards += pCards.Count;
                }
                //enough if all played or this is the first round
                return cards == 0 || cards == 12;
            }
        }

        public double GetResults(int player)
        {
            return PartialScoreDifference(player);
        }

        private double ScoreDifference(int player)
        {
            // The enemy team is taken from the next seat. This relies on teams alternating by
            // seat.
            int[] s = ScoreCalculator.GetScoreCalculator().CalculateGameScore(game.GameState).TotalScores;
            //get team ids
            int TeamId = game.GameState.Players[player].TeamId;
            int EnemyTeamId = game.GameState.Players[(player + 1) % game.MatchState.numberOfPlayers].TeamId;
            return s[TeamId] - s[EnemyTeamId];
        }

        /// <summary>
        /// In Scopone the calculator's total is used. In Scopa the partial tally gives one point
        /// each for scope, the gold seven, a Napola of three or more cards (worth its length), the
        /// gold king, a higher primiera sum, more cards and more golds. Ties award nothing.
        /// </summary>
        private double PartialScoreDifference(int player)
        {
            //get team ids
            int TeamId = game.GameState.Players[player].TeamId;
            int EnemyTeamId = game.GameState.Players[(player + 1) % game.MatchState.numberOfPlayers].TeamId;
            GameScore score = ScoreCalculator.GetScoreCalculator().CalculateGameScore(game.GameState);
            TeamScore[] ts = score.teamScores;
            //get scope
            int[] s = new int[2];
            // s is indexed by team id, which assumes team ids 0 and 1.
            if (game.GameState.GameMode.Scopone)
            {
                s = score.TotalScores;
                return s[TeamId] - s[EnemyTeamId];
            }
            for (int i = 0; i < s.Length; i++)
            {
                //each scope or 7 is more important than others
                s[i] = ts[i].Scope.Length;
                s[i] += ts[i].GoldSeven ? 1 : 0;
                /*
                 * napola can be 5 or 3
                 * minum napola must be 3 cards 
                 */
                if(game.GameState.GameMode.Napola)
                {
                    if(ts[i].Napola != null)
                        s[i] += ts[i].Napola.Length < 3 ? 0 : ts[i].Napola.Length;
                }
                if(game.GameState.GameMode.GoldKing)
                {
                    s[i] += ts[i].GoldKing ? 1 : 0;
                }
            }
            //add primiera
            if(ts[0].Primiera != null && ts[1].Primiera != null)
            {
                int[] p = new int[2];
                for(int i = 0; i < 2; i++)
                {
                    //find my results
                    foreach(int c in ts[i].Primiera)
                    {
                        p[i] += Card.Get(c).PrimieraValue;
                    }
                }
                if(p[0] != p[1])
                {
                    int winner = p[0] > p[1] ? 0 : 1;
                    s[winner]++;
                }
            }
            s[TeamId] += ts[TeamId].Cards.Length > ts[EnemyTeamId].Cards.Length ? 1 : 0;
            s[EnemyTeamId] += ts[EnemyTeamId].Cards.Length > ts[TeamId].Cards.Length ? 1 : 0;
            s[TeamId] += ts[TeamId].Golds.Length > ts[EnemyTeamId].Golds.Length ? 1 : 0;
            s[EnemyTeamId] += ts[EnemyTeamId].Golds.Length > ts[TeamId].Golds.Length ? 1 : 0;
            return s[TeamId] - s[EnemyTeamId];
        }

        /// <summary>
        /// This computes the same tally as PartialScoreDifference but with no Scopone branch.
        /// </summary>
        private double TestPartialScoreDifference(int player)
        {
            //get team ids
            GameScore score = ScoreCalculator.GetScoreCalculator().CalculateGameScore(game.GameState);
            TeamScore[] ts = score.teamScores;
            int TeamId = game.GameState.Players[player].TeamId;
            int EnemyTeamId = game.GameState.Players[(player + 1) % game.MatchState.numberOfPlayers].TeamId;
            //get scope
            int[] s = new int[2];
            for (int i = 0; i < s.Length; i++)
            {
                //each scope or 7 is more important than others
                s[i] = ts[i].Scope.Length;
                s[i] += ts[i].GoldSeven ? 1 : 0;
                /*
                 * napola can be 5 or 3
                 * minum napola must be 3 cards 
                 */
                if (game.GameState.GameMode.Napola)
                {
                    if(ts[i].Napola != null)
                        s[i] += ts[i].Napola.Length < 3 ? 0 : ts[i].Napola.Length;
                }
                if (game.GameState.GameMode.GoldKing)
                {
                    s[i] += ts[i].GoldKing ? 1 : 0;
                }
            }
            //add primiera
            if (ts[0].Primiera != null && ts[1].Primiera != null)
            {
                int[] p = new int[2];
                for (int i = 0; i < 2; i++)
                {
                    //find my results
                    foreach (int c in ts[i].Primiera)
                    {
                        p[i] += Card.Get(c).PrimieraValue;
                    }
                }
                if (p[0] != p[1])
                {
                    int winner = p[0] > p[1] ? 0 : 1;
                    s[winner]++;
                }
            }
            s[TeamId] += ts[TeamId].Cards.Length > ts[EnemyTeamId].Cards.Length ? 1 : 0;
            s[EnemyTeamId] += ts[EnemyTeamId].Cards.Length > ts[TeamId].Cards.Length ? 1 : 0;
            s[TeamId] += ts[TeamId].Golds.Length > ts[EnemyTeamId].Golds.Length ? 1 : 0;
            s[EnemyTeamId] += ts[EnemyTeamId].Golds.Length > ts[TeamId].Golds.Length ? 1 : 0;
            return s[TeamId] - s[EnemyTeamId];
        }

        public int PlayerToMove()
        {
            return game.GameState.CurrentPlayer.Id;
        }

        public IBotState Clone()
        {
            return new ISScopaBotState(game.Clone(),simulation);
        }

        /// <summary>
        /// The hands of everyone except the current player are pooled with the deck, shuffled, and
        /// dealt back out, each player getting the number of cards they held before; the rest go
        /// back to the deck. This way each iteration samples one possible deal of the hidden cards.
        /// </summary>
        public IBotState CloneAndRandomize()
        {
            /**
             * Idea di come deve essere fatto questo metodo:
             * se sappiamo che un giocatore ha a meno 2 carte sapendo che all'inizio ha giocato
             * tre carte e un altra è persa, deduciamo che tale giocatore le ha tutte 
             * (anche se esistono casi in cui si prende cicchetto/briscola/.. che però ora 
             * non stiamo considerando).
             * In questo setuppiamo quanto previsto dalla ISMCTS, 
             * ovvero prendiamo le carte sconosciute e le distribuiamo tra gli avversari
             * in base al numero di carte che ognuno dovrebbe avere.
             * L'applicabilità del metodo è detrminata dalla teoria secondo cui 
             * distribuendole ad ogni azione di ogni giocatore
             * si converge alla soluzione per infinite iterazioni.
             */
            int owner = game.GameState.CurrentPlayer.Id;
            Game copy = game.Clone();
            // The arrays are sized for at most four seats.
            int[] handSizes = new int[4];
            List<int> pool = new List<int>();
            for (int i = 0; i < copy.MatchState.numberOfPlayers; i++)
            {
                if(i != owner)
                {
                    handSizes[i] = copy.GameState.ZoneById(i).Cards.Count;
                    pool.AddRange(copy.GameState.ZoneById(i).Cards);
                    copy.GameState.ZoneById(i).RemoveCards(copy.GameState.ZoneById(i).Cards);
                }
            }
            pool.AddRange(copy.GameState.Deck.Cards);
            copy.GameState.Deck.RemoveCards(copy.GameState.Deck.Cards);
            pool.Shuffle();
            List<int>[] hands = new List<int>[4];
            for (int i = 0; i < hands.Length; i++)
            {
                if (i != owner)
                {
                    hands[i] = new List<int>();
                }
            }
            for (int i = 0; i < hands.Length; i++)
            {
                if(i != owner)
                {
                    //prendi primi tot perche sopra sono mischiate
                    hands[i].AddRange(pool.Take(handSizes[i]));
                    //rimuovi
                    pool.RemoveAll(c => hands[i].Contains(c));
                }
            }
            //IMPORTANT: dobbiamo pure inserire le carte rimodellate ancora nel gioco
            for (int i = 0; i < copy.MatchState.numberOfPlayers; i++)
            {
                if (i != owner)
                {
                    copy.GameState.ZoneById(i).AddCards(hands[i]);
                }
            }
            //remix the deck
            copy.GameState.Deck.AddCards(pool);
            copy.GameState.Deck.Cards.Shuffle();
            return new ISScopaBotState(copy, simulation);
        }

        public IBotMove GetSimulationMove()
        {
            // A new Random is created on every call; instances created close together can produce
            // the same sequence.
            Random rand = new Random();
            List<IBotMove> moves = GetAvailableMoves();
            int index = rand.Next(0, moves.Count);
            return moves[index];
        }

        public IBotMove GetSimulationMove(int iterations)
        {
            return simulation.GetSimulationMove(this, iterations);
        }
    }
}
