/*
 * Turns game actions into sequences of state changes for Game to apply; it never edits zones
 * itself but does bump MatchState.currentTurn directly. Both Visit methods are iterators, and
 * Game.Process applies each yielded change before resuming them, so later reads such as the deck's
 * last card or the table's card count see the effect of earlier changes. StartGame deals hands
 * and, outside Scopone, seeds the table. PlayCard places the played card, moves captures to the
 * team's piles, and at the end of a hand either deals again or scores the game. Player ids double
 * as hand zone ids, and the team follows player id parity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelteVio.Rules;

namespace Scopa.Logic
{
    [Serializable]
    public class ActionExecutor : IActionExecutor, IActionVisitor<IEnumerable<IGameStateChange>>
    {
        public ActionExecutor() { }

        public static IActionExecutor GetExecutor()
        {
            return new ActionExecutor();
        }

        /// <summary>
        /// Deals Players.Count * GetCards() cards one at a time, round-robin from the starting
        /// player, with j % Players.Count as the target hand zone. With four players starting at
        /// player 2, cards go to zones 2, 3, 0, 1, 2 and so on.
        /// </summary>
        public IEnumerable<IGameStateChange> Visit(IGame game, StartGame action)
        {
            if (!(game is Game))
                throw new ArgumentException("game is not a valid instance");
            var state = (game as Game).GameState;
            //Initial Hand
            for (int i = 0, j = state.StartingPlayer.Id; i < (state.Players.Count * state.GameMode.GetCards()); i++, j++)
                yield return DrawCard(state, j % (state.Players.Count));
            //Table
            if (!state.GameMode.Scopone)
            {
                // Two cards come off the end of the deck onto the table before the King-excluding
                // picks below.
                for (int i = 0; i < 2; i++)
                    yield return DrawCard(state, state.Table.Id);
                // Picks the first deck card that is not a King, not the last one. The previous
                // pick has already been applied, so the second pass finds a different card. The
                // array is empty if no card qualifies.
                for (int i = 0; i < 2; i++)
                    yield return new CardStateChange { fromZone = state.Deck.Id, toZone = state.Table.Id, affectedCards = state.Deck.Cards.Where( c => !Card.Get(c).Rank.Equals((int)Ranks.King)).Take(1).ToArray() };
            }
            (game as Game).MatchState.currentTurn++;
            // previousPlayer -1 marks that no turn came before the first one.
            yield return new TurnStateChange { previousPlayer = -1, nextPlayer = state.StartingPlayer.Id };
        }

        public IEnumerable<IGameStateChange> Visit(IGame game, PlayCard action)
        {
            if (!(game is Game))
                throw new ArgumentException("game is not a valid instance");
            var state = (game as Game).GameState;
            var matchState = (game as Game).MatchState;
            // Even player ids use the team 0 piles and odd ids the team 1 piles, matching
            // Game.GetTeam.
            var scopePile = action.PlayerId % 2 == 0 ? state.Scope0 : state.Scope1;
            var capturedPile = action.PlayerId % 2 == 0 ? state.Captured0 : state.Captured1;
            // matchFinished comes from IsLastCardInHand; when the deck is also empty, this play
            // ends the game.
            bool matchFinished = state.IsLastCardInHand();
            bool gameFinished = matchFinished && state.Deck.Cards.Count == 0;
            // With AceTakesAll an ace counts as a capture even when TakenCards is empty.
            bool ace = state.GameMode.AceTakesAll && Card.Get(action.PlayedCard).Rank.Equals((int)Ranks.Ace);

            int destination = state.Table.Id;
            if(action.TakenCards.Count > 0 || ace)
            {
                // Remembered so that cards left on the table at game end go to the last team that
                // captured.
                state.lastTakenTeamId = state.CurrentPlayer.TeamId;
                // The played card goes to the table first, carrying the taken cards, and
                // MoveConsecutivePlayedCard later moves it on from the table.
                yield return MovePlayedCardForCapturing(action, state);
                //Captured Cards
                if (action.TakenCards.Count > 0)
                {
                    yield return new CardStateChange { affectedCards = action.TakenCards.ToArray(), fromZone = state.Table.Id, toZone = capturedPile.Id };
                }
                // By now the played and taken cards have been applied, so one remaining card means
                // the play swept the table. A sweep counts as a scopa only when it is not an ace
                // capture and not the final play of the game; those cases go to the captured pile.
                // Example: the table holds a 3 and a 4, a 7 takes both, the table then holds only
                // the 7, and the 7 goes to the scope pile.
                if (state.Table.Cards.Count() == 1)
                {
                    if (ace)
                    {
                        destination = capturedPile.Id;
                    }
                    else
                    {
                        if (!gameFinished)
                            destination = scopePile.Id;
                        else
                            destination = capturedPile.Id;
                    }
                }
                else
                {
                    destination = capturedPile.Id;
                }
                yield return MoveConsecutivePlayedCard(action, state, destination);

            }else
                yield return MovePlayedCard(action, destination);

            //Handling Last Match
            if(gameFinished && state.Table.Cards.Count > 0)
            {
                // Chooses the pile by the parity of the last capturing team, not the current
                // player's team.
                capturedPile = state.lastTakenTeamId % 2 == 0 ? state.Captured0 : state.Captured1;
                yield return new CardStateChange { affectedCards = state.Table.Cards.ToArray(), fromZone = state.Table.Id, toZone = capturedPile.Id };
            }
            //Handling a new match
            if (gameFinished)
            {
                // The cast requires PreviousScore to be backed by a List<GameScore>; the new score
                // is appended in place and then reported along with the full list.
                var scores = (List<GameScore>)matchState.PreviousScore;
                var curScore = ScoreCalculator.GetScoreCalculator().CalculateGameScore(state);
                scores.Add(curScore);
                yield return new ScopaEndGame { score = curScore, PreviousScores = scores, Result = matchState.GetMatchResult() };
            }
            //End of Game. Drawing newCards
            else if (!state.GameMode.Scopone && matchFinished)
            {
                //Drawing Cards
                for (int i = 0, j = state.StartingPlayer.Id; i < (state.Players.Count * state.GameMode.GetCards()); i++, j++)
                    yield return DrawCard(state, j % (state.Players.Count));
            }
            (game as Game).MatchState.currentTurn++;
            // The turn passes to the next player id, wrapping to 0 after the last.
            yield return new TurnStateChange { previousPlayer = state.CurrentPlayer.Id, nextPlayer = (state.CurrentPlayer.Id + 1) % state.Players.Count };
        }

        /// <summary>
        /// Always takes the deck's last card; because each draw is applied before the next one is
        /// built, consecutive calls take successive cards.
        /// </summary>
        private CardStateChange DrawCard(GameState state, int zoneId)
        {
            return new CardStateChange
            {
                fromZone = state.Deck.Id,
                toZone = state.ZoneById(zoneId).Id,
                affectedCards = new int[] { Enumerable.Last(state.Deck.Cards) }
            };
        }

        /// <summary>
        /// Moves the played card from the table, where MovePlayedCardForCapturing placed it, to the
        /// chosen pile.
        /// </summary>
        private ConsecutiveCardStateChange MoveConsecutivePlayedCard(PlayCard action, GameState state, int destination)
        {
            return new ConsecutiveCardStateChange
            {
                affectedCards = new int[] { action.PlayedCard },
                fromZone = state.Table.Id,
                toZone = destination
            };
        }
        /// <summary>
        /// fromZone is the player id, used here as that player's hand zone.
        /// </summary>
        private ScopaCardStateChange MovePlayedCardForCapturing(PlayCard action, GameState state)
        {
            return        new ScopaCardStateChange { affectedCards = new int[] { action.PlayedCard }, fromZone = action.PlayerId, toZone = state.Table.Id, takenCards = action.TakenCards.ToArray() };
        }
        private CardStateChange MovePlayedCard(PlayCard action, int destination)
        {
            return new CardStateChange { affectedCards = new int[] { action.PlayedCard }, fromZone = action.PlayerId, toZone = destination };
        }
    }
}
