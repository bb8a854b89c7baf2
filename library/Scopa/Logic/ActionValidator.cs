/*
 * Checks whether an action is legal against the current GameState before Game executes it. It
 * returns an ActionValidity code and throws only when the game is not a Game. PlayCard checks the
 * turn, that the card is in hand, and that the taken cards are on the table, then checks the
 * capture arithmetic, where each card counts as Rank + 1.
 */
using System;
using VelteVio.Rules;

namespace Scopa.Logic
{
    [Serializable]
    public class ActionValidator : IActionValidator, IActionVisitor<ActionValidity>
    {
        /// <summary>
        /// Instances come only from GetValidator.
        /// </summary>
        private ActionValidator()
        {
            
        }

        public static IActionValidator GetValidator()
        {
            return new ActionValidator();
        }

        public ActionValidity Visit(IGame game, StartGame action)
        {
            if (!(game is Game))
                throw new ArgumentException("game is not a valid instance");
            var state = (game as Game).GameState;
            if (state.Started)
                return ActionValidity.GameAlreadyStarted;
            return ActionValidity.Ok;
        }

        public ActionValidity Visit(IGame game, PlayCard action)
        {
            if (!(game is Game))
                throw new ArgumentException("game is not a valid instance");
            var state = (game as Game).GameState;
            if (action.PlayerId != state.CurrentPlayer.Id)
                return ActionValidity.NotYourTurn;
            if (!state.ZoneById(action.PlayerId).Cards.Contains(action.PlayedCard))
                return ActionValidity.CardNotInHand;

            foreach (int cId in action.TakenCards)
            {
                if (!state.Table.Cards.Contains(cId))
                    return ActionValidity.TakenCardNotInTable;
            }
            // Example: playing a 7 and taking a 3 and a 4 sums to 7, which is accepted unless a
            // single 7 lies on the table, because a lone matching card must be taken instead.
            if(action.TakenCards != null && action.TakenCards.Count > 0 )
            {
                int takenSum = 0;
                foreach (int cId in action.TakenCards)
                {
                    takenSum += (Card.Get(cId).Rank + 1);
                }
                Card playedCard = Card.Get(action.PlayedCard);
                // A single taken card skips this rule; its value is checked against the played
                // card below.
                if (action.TakenCards.Count != 1)
                {
                    foreach (int cId in state.Table.Cards)
                    {
                        if (Card.Get(cId).Rank +1 ==  takenSum )
                        {
                            System.Console.WriteLine(state.Table);
                            return ActionValidity.TakeSingleNotValid;
                        }
                    }
                }

                // An ace under AceTakesAll skips the sum check, so it may take any set of table
                // cards.
                bool ace = state.GameMode.AceTakesAll && playedCard.Rank.Equals((int)Ranks.Ace);
                if (!ace && (takenSum != playedCard.Rank + 1))
                    return ActionValidity.TakenSumNotCorrect;
            }
            
            return ActionValidity.Ok;
        }
    }
}
