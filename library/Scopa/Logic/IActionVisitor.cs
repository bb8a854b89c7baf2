/*
 * Typed visitor with one Visit overload per concrete GameAction type.
 */
using VelteVio.Rules;

namespace Scopa.Logic {
	public interface IActionVisitor<out TResult> {
		TResult Visit(IGame game, StartGame action);

		TResult Visit(IGame game, PlayCard action);
	}
}
