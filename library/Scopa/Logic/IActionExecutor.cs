using System.Collections.Generic;
using VelteVio.Rules;

namespace Scopa.Logic
{
    /// <summary>
    /// Turns a valid action into the state changes that Game applies one by one.
    /// </summary>
    public interface IActionExecutor : IActionVisitor<IEnumerable<IGameStateChange>>
    {
    }
}
