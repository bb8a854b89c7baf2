/*
 * Reverses applied changes on a GameState: card moves go back from the destination zone to the
 * source zone, and turn changes restore the previous player. End-of-game changes cannot be undone
 * and throw NotSupportedException.
 */
using System;
using VelteVio.Rules;

namespace Scopa.Logic
{
    [Serializable]
    public class UndoExecutor : IUndoExecutor
    {
        private UndoExecutor() { }

        public static IUndoExecutor GetUndoExecutor()
        {
            return new UndoExecutor();
        }



        public void Visit(CardStateChange change, GameState state)
        {
           
            state.ZoneById(change.toZone).RemoveCards(change.affectedCards); 
            state.ZoneById(change.fromZone).AddCards(change.affectedCards);
        }

        public void Visit(TurnStateChange change, GameState state)
        {
            // A previousPlayer of -1 leaves no current player.
            state.CurrentPlayer = (change.previousPlayer == -1) ? null : state.Players[change.previousPlayer];
        }

        public void Visit(EndGame change, GameState state)
        {
            throw new NotSupportedException();
        }
    }
}
