/*
 * Exposes one state T by promise, event, a Now flag and DoNow callbacks, one with a default
 * result.
 */
using System;
using VelteVio.Foundation;
using VelteVio.Foundation.Async;

namespace VelteVio.Multiplayer
{
	public interface IMultiplayerState<T>
	{
		Promise<T> Wait { get; }
		event EventHandler<SingleEventArgs<T>> Event;
		bool Now { get; }
		void DoNow (Action<T> action);
		TResult DoNow<TResult> (Func<T, TResult> action, TResult defaultValue);
	}
}
