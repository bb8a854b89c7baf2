/*
 * Applies game state changes forward as a visitor: each Visit overload casts the IGame to Game and
 * writes the change into its GameState or MatchState, rejecting any other IGame with
 * ArgumentException. Card changes move cards between zones by id, turn changes set the current
 * player, and end changes record scores and result before marking the game finished.
 */
using System;
using VelteVio.Rules;

namespace Scopa.Logic
{
    [Serializable]
    public class ApplyExecutor : IApplyExecutor
    {
        private ApplyExecutor() { }

        public static ApplyExecutor GetApplyExecutor()
        {
            return new ApplyExecutor();
        }

        public void Visit(CardStateChange change, IGame game)
        {
            if (!(game is Game)) { throw new ArgumentException("game is not a valid instance"); }
            GameState state = (game as Game).GameState;
            // Removal runs before addition, so the same card ids leave the source zone before
            // entering the destination.
            state.ZoneById(change.fromZone).RemoveCards(change.affectedCards);
            state.ZoneById(change.toZone).AddCards(change.affectedCards);
        }

        public void Visit(TurnStateChange change, IGame game)
        {
            if (!(game is Game)) { throw new ArgumentException("game is not a valid instance"); }
            GameState state = (game as Game).GameState;
            state.CurrentPlayer = state.Players[change.nextPlayer];
        }

        public void Visit(EndGame change, IGame game)
        {
            if (!(game is Game)) { throw new ArgumentException("game is not a valid instance"); }
            if (!(change is ScopaEndGame)) { throw new ArgumentException("chabge is not a valid instance"); }
            GameState state = (game as Game).GameState;
            MatchState matchState = (game as Game).MatchState;
            matchState.PreviousScore = (change as ScopaEndGame).PreviousScores; 
            matchState.matchResult = (change as ScopaEndGame).Result;
            state.FinishedGame = true;
        }
    }
}
