using System;
using System.Collections.Generic;
using System.Linq;

namespace VelteVio.Foundation.Async
{
    /// <summary>
    /// A promise that runs its resolver at once and settles synchronously: callbacks added to a
    /// settled promise run at once, those added earlier run on the thread that settles it (any
    /// thread). The first settlement wins. An exception thrown in a callback rejects the returned
    /// promise.
    /// </summary>
    public class Promise
    {
        internal const int Pending = 0, Resolved = 1, Rejected = 2;

        private readonly object gate = new object();
        private List<Action> waiting = new List<Action>();
        private int state;
        private object value;
        private Exception error;

        internal Promise()
        {
        }

        /// <param name="resolver">Called at once with the fulfil and reject callbacks.</param>
        /// <param name="name">Only names the promise in ToString.</param>
        public Promise(Action<Action, Action<Exception>> resolver, string name)
        {
            this.name = name;
            Run(() => resolver(() => Settle(Resolved, null, null), e => Settle(Rejected, null, e)));
        }

        private readonly string name;

        internal object Value { get { return value; } }

        public static Promise Fulfilled()
        {
            return Fulfilled(null);
        }

        public static Promise Fulfilled(string name)
        {
            return new Promise((resolve, reject) => resolve(), name);
        }

        /// <summary>
        /// Runs operation until its promise fulfils or attempts tries have failed; before each
        /// new try, beforeRetry(number of the failed try, its error) is called and its promise
        /// awaited. The result rejects with the last error.
        /// </summary>
        public static Promise Retry(Func<Promise> operation, int attempts, Func<int, Exception, Promise> beforeRetry)
        {
            return Attempt(operation, attempts, beforeRetry, 1);
        }

        private static Promise Attempt(Func<Promise> operation, int attempts, Func<int, Exception, Promise> beforeRetry, int attempt)
        {
            return Fulfilled().Then(operation).Chain(null, e => attempt >= attempts
                ? Failed(e)
                : beforeRetry(attempt, e).Then(() => Attempt(operation, attempts, beforeRetry, attempt + 1)));
        }

        /// <summary>
        /// Runs the steps one after another, each once the previous one has fulfilled; the first
        /// rejection skips the rest and rejects the result.
        /// </summary>
        public static Promise Sequence(IEnumerable<Func<Promise>> steps)
        {
            return steps.Aggregate(Fulfilled(), (previous, step) => previous.Then(step));
        }

        public Promise Then(Action onFulfilled)
        {
            return Chain(v => { onFulfilled(); return null; }, null);
        }

        public Promise Then(Func<Promise> onFulfilled)
        {
            return Chain(v => onFulfilled(), null);
        }

        public Promise<T> Then<T>(Func<Promise<T>> onFulfilled)
        {
            return Chain(new Promise<T>(), v => onFulfilled(), null);
        }

        public Promise Catch(Action<Exception> onRejected)
        {
            return Chain(null, e => { onRejected(e); return null; });
        }

        /// <summary>Runs onSettled on fulfil and on reject; the result settles as this one did.</summary>
        public Promise Finally(Action onSettled)
        {
            return Chain(v => { onSettled(); return this; }, e => { onSettled(); return this; });
        }

        public override string ToString()
        {
            return string.Format("[Promise {0}: {1}]", name, state == Pending ? "pending" : state == Resolved ? "fulfilled" : "rejected");
        }

        internal static Promise Failed(Exception e)
        {
            return new Promise((resolve, reject) => reject(e), null);
        }

        internal void Settle(int newState, object newValue, Exception newError)
        {
            List<Action> toRun;
            lock (gate)
            {
                if (state != Pending)
                    return;
                state = newState;
                value = newValue;
                error = newState == Rejected ? newError ?? new Exception("Promise rejected") : null;
                toRun = waiting;
                waiting = null;
            }
            foreach (var callback in toRun)
                callback();
        }

        /// <summary>
        /// Settles a new promise (of the given kind) from the callback for this one's outcome: a
        /// null callback passes the outcome on; a callback's promise is adopted, null meaning
        /// fulfilled.
        /// </summary>
        internal Promise Chain(Func<object, Promise> onFulfilled, Func<Exception, Promise> onRejected)
        {
            return Chain(new Promise(), onFulfilled, onRejected);
        }

        internal TPromise Chain<TPromise>(TPromise next, Func<object, Promise> onFulfilled, Func<Exception, Promise> onRejected) where TPromise : Promise
        {
            WhenSettled(() => next.Run(() =>
            {
                var result = state == Resolved
                    ? (onFulfilled == null ? this : onFulfilled(value))
                    : (onRejected == null ? this : onRejected(error));
                if (result == null)
                    next.Settle(Resolved, null, null);
                else
                    result.WhenSettled(() => next.Settle(result.state, result.value, result.error));
            }));
            return next;
        }

        private void WhenSettled(Action callback)
        {
            lock (gate)
            {
                if (state == Pending)
                {
                    waiting.Add(callback);
                    return;
                }
            }
            callback();
        }

        private void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Settle(Rejected, null, e);
            }
        }
    }

    /// <summary>A promise of a value of type T.</summary>
    public class Promise<T> : Promise
    {
        internal Promise()
        {
        }

        public Promise Then(Action<T> onFulfilled)
        {
            return Chain(v => { onFulfilled((T)v); return null; }, null);
        }

        public Promise<U> Then<U>(Func<T, U> onFulfilled)
        {
            return Chain(new Promise<U>(), v => PromiseResolutionSource<U>.FulfilledWith(onFulfilled((T)v)), null);
        }
    }

    public class PromiseResolutionSource<T>
    {
        private readonly Promise<T> promise = new Promise<T>();

        public Promise<T> Promise { get { return promise; } }

        public void Fulfill(T value)
        {
            promise.Settle(Async.Promise.Resolved, value, null);
        }

        internal static Promise<T> FulfilledWith(T value)
        {
            var source = new PromiseResolutionSource<T>();
            source.Fulfill(value);
            return source.Promise;
        }
    }

    /// <summary>Passed to operations that may be cancelled; nothing reads it yet.</summary>
    public class PromiseCancellationToken
    {
    }
}
