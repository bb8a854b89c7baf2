using VelteVio.Rules;

namespace Scopa.Logic
{
    /// <summary>
    /// Applies one state change to a game.
    /// </summary>
    public interface IApplyExecutor : IGameStateChangeVisitor<IGame>
    {
    }
}
