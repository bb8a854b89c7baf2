/*
 * Tracks a flag tied to a fixed master object. Callers can act at once while it holds, or wait for
 * it to become true. Setting Now to true fulfils the current promise with the master and raises
 * Event. Setting it to false swaps in a fresh, unresolved promise for the next transition.
 */
using System;
using VelteVio.Foundation;
using VelteVio.Foundation.Async;
using VelteVio.Foundation.EventExtensions;

namespace VelteVio.Multiplayer
{
	class MultiplayerState<T> : IMultiplayerState<T>
	{
		readonly T Master;
		bool now;
		PromiseResolutionSource<T> nextTransition = new PromiseResolutionSource<T>();

		public MultiplayerState(T master)
		{
			Master = master;
		}

		public event EventHandler<SingleEventArgs<T>> Event;

		public void DoNow(Action<T> action)
		{
			if (Now)
			{
				action(Master);
			}
		}

		public TResult DoNow<TResult>(Func<T, TResult> action, TResult defaultValue)
		{
			return Now ? action(Master) : defaultValue;
		}

		public Promise<T> Wait
		{
			get
			{
				return nextTransition.Promise;
			}
		}

		public bool Now
		{
			get
			{
				return now;
			}
			set
			{
				// Repeated sets of the same value are ignored, so each promise is fulfilled at
				// most once.
				if (now == value)
				return;
				now = value;
				if (value)
				{
					nextTransition.Fulfill(Master);
					Event.SafeInvoke(Master, (SingleEventArgs<T>)Master);
				}
				else
				{
					// A Wait read while false resolves at the next true; a Wait read while true is
					// already fulfilled.
					nextTransition = new PromiseResolutionSource<T>();
				}
			}
		}
	}
}
