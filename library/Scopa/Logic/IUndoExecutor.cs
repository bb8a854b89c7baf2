using VelteVio.Rules;

namespace Scopa.Logic
{
    /// <summary>
    /// Reverts one state change on a game state.
    /// </summary>
    public interface IUndoExecutor : IGameStateChangeVisitor<GameState>
    {
    }
}
