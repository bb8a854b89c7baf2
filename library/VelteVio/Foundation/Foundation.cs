/*
 * Shared plumbing for the rest of the library: loggers that write to standard error, a clock
 * behind an interface, JSON conversion through Newtonsoft.Json, batching by size or time, event
 * argument types, a lazy wrapper and small extension methods. BatcherManager is the only part with
 * shared mutable state. Each batcher keeps its pending list and its timer under one lock. A batch
 * is handed out either by the Push that fills it or by the timer that the batch's first item
 * started. The JSON class fills all three serializer roles, and the delta role updates an existing
 * object in place.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Newtonsoft.Json;

namespace VelteVio.Foundation
{
    public interface ILogger
    {
        void LogException(Exception e);
        void Warning(string format, params object[] args);
    }

    public static class LogManager
    {
        public static ILogger GetLogger<T>()
        {
            // Makes a new logger on each call, named by the type's simple name without its
            // namespace.
            return new ConsoleLogger(typeof(T).Name);
        }
    }

    /// <summary>Writes to standard error, each line headed by the level and the logger's name.</summary>
    public class ConsoleLogger : ILogger
    {
        private readonly string name;

        public ConsoleLogger(string name)
        {
            this.name = name;
        }

        public void LogException(Exception e)
        {
            Console.Error.WriteLine("[ERROR] {0}: {1}", name, e);
        }

        public void Warning(string format, params object[] args)
        {
            // The message is built with string.Format first, so a format whose braces don't match
            // its arguments throws here.
            Console.Error.WriteLine("[WARN] {0}: {1}", name, string.Format(format, args));
        }
    }

    public interface INowProvider
    {
        DateTime LocalNow { get; }
    }

    public class SystemNowProvider : INowProvider
    {
        /// <summary>
        /// Reads DateTime.Now on every access, giving local time that moves with the machine's
        /// clock and time zone.
        /// </summary>
        public DateTime LocalNow { get { return DateTime.Now; } }
    }

    public interface IJsonSerializer<T>
    {
        string ToJson(T value);
    }

    public interface IJsonDeserializer<T>
    {
        T FromJson(string json);
    }

    public interface IJsonDeltaDeserializer<T>
    {
        /// <summary>Applies json on top of deltaBase and returns it.</summary>
        T FromJson(string json, T deltaBase);
    }

    /// <summary>The three JSON roles over Newtonsoft.Json with its default settings.</summary>
    public class JsonNetSerializer<T> : IJsonSerializer<T>, IJsonDeserializer<T>, IJsonDeltaDeserializer<T>
    {
        public string ToJson(T value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public T FromJson(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public T FromJson(string json, T deltaBase)
        {
            // With no base there is nothing to update, so the whole value is read fresh from json.
            if (deltaBase == null)
                return FromJson(json);
            // A value in the reply replaces the base's (a list too); absent fields keep theirs.
            JsonConvert.PopulateObject(json, deltaBase, new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
            // The same object that came in is returned, now changed in place.
            return deltaBase;
        }
    }

    public interface IBatcher<T>
    {
        void Push(T item);
    }

    public interface IBatcherManager
    {
        /// <summary>
        /// processBatch gets the waiting items once batchCount of them wait or batchDelay has
        /// passed since the first of them was pushed, whichever comes first.
        /// </summary>
        IBatcher<T> GetBatcher<T>(int batchCount, TimeSpan batchDelay, Action<IList<T>> processBatch);
    }

    /// <summary>Batches in memory; a batch that is due by time goes on a thread-pool thread.</summary>
    public class BatcherManager : IBatcherManager
    {
        /// <summary>
        /// One logger is shared by all batchers and is used only for failures in batches that come
        /// due by time.
        /// </summary>
        private static readonly ILogger Log = LogManager.GetLogger<BatcherManager>();

        public IBatcher<T> GetBatcher<T>(int batchCount, TimeSpan batchDelay, Action<IList<T>> processBatch)
        {
            return new Batcher<T>(batchCount, batchDelay, processBatch);
        }

        private class Batcher<T> : IBatcher<T>
        {
            /// <summary>
            /// Guards items and timer; Push and the timer callback both take it.
            /// </summary>
            private readonly object gate = new object();
            private readonly int count;
            private readonly TimeSpan delay;
            private readonly Action<IList<T>> process;
            /// <summary>
            /// Take replaces this list instead of clearing it, so a list handed to process is never
            /// touched again by the batcher, and the list doubles as the identity the timer checks.
            /// </summary>
            private List<T> items = new List<T>();
            private Timer timer;

            public Batcher(int count, TimeSpan delay, Action<IList<T>> process)
            {
                this.count = count;
                this.delay = delay;
                this.process = process;
            }

            public void Push(T item)
            {
                List<T> full = null;
                lock (gate)
                {
                    items.Add(item);
                    // A count of 1 or less sends each item at once and never starts a timer.
                    // Example with count 3: the first push starts the timer, the second only adds,
                    // and the third takes all three and stops the timer.
                    if (items.Count >= count)
                        full = Take();
                    else if (items.Count == 1)
                        timer = new Timer(Due, items, delay, Timeout.InfiniteTimeSpan);
                }
                // process runs after the lock is released, on the pushing thread, so other pushes
                // are not blocked, and its exceptions go to the caller of Push.
                if (full != null)
                    process(full);
            }

            private void Due(object batch)
            {
                List<T> due = null;
                lock (gate)
                {
                    // A Push may have taken the batch just before the timer fired; items is then a
                    // new list, this callback does nothing, and the batch is not processed twice.
                    if (batch == items)
                        due = Take();
                }
                if (due == null)
                    return;
                // Errors are logged, not rethrown, because nothing on the thread-pool thread would
                // catch them.
                try
                {
                    process(due);
                }
                catch (Exception e)
                {
                    Log.LogException(e);
                }
            }

            /// <summary>
            /// Called only with the gate held. It hands out the pending list, starts an empty one
            /// and stops any timer, so a timeout cannot fire for a batch already taken.
            /// </summary>
            private List<T> Take()
            {
                var taken = items;
                items = new List<T>();
                if (timer != null)
                    timer.Dispose();
                timer = null;
                return taken;
            }
        }
    }

    public class SingleEventArgs<T> : EventArgs
    {
        public SingleEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }

        /// <summary>
        /// Lets a bare value be cast to its event arguments.
        /// </summary>
        public static explicit operator SingleEventArgs<T>(T value)
        {
            return new SingleEventArgs<T>(value);
        }
    }

    public class ValueChangedEventArgs<T> : EventArgs
    {
        public ValueChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; private set; }
        public T NewValue { get; private set; }
    }

    /// <summary>Makes its value with the factory on the first read of Value (thread-safe).</summary>
    public class Lazy<T>
    {
        /// <summary>
        /// Built with only a factory, System.Lazy runs it at most once under a lock, and a factory
        /// that throws makes each later read throw the same exception.
        /// </summary>
        private readonly System.Lazy<T> inner;

        public Lazy(Func<T> factory)
        {
            inner = new System.Lazy<T>(factory);
        }

        public T Value { get { return inner.Value; } }
    }
}

namespace VelteVio.Foundation.RandomExtensions
{
    public static class RandomExtensions
    {
        /// <summary>The item at randomIndex(list.Count), which must give an index below the count.</summary>
        public static T Random<T>(this IList<T> list, Func<int, int> randomIndex)
        {
            // randomIndex gets the count and picks the index; on an empty list the count is 0 and
            // no index is valid.
            return list[randomIndex(list.Count)];
        }
    }
}

namespace VelteVio.Foundation.DictionaryExtensions
{
    public static class DictionaryExtensions
    {
        /// <summary>The value under key, made with create and added when there is none.</summary>
        public static TValue Get<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TValue> create)
        {
            TValue value;
            // create runs only on a miss, and its result is stored before it is returned, so the
            // next call with the same key gets that same value.
            if (!dictionary.TryGetValue(key, out value))
                dictionary[key] = value = create();
            return value;
        }
    }
}

namespace VelteVio.Foundation.EventExtensions
{
    public static class EventExtensions
    {
        public static void SafeInvoke<TArgs>(this EventHandler<TArgs> handler, object sender, TArgs args)
        {
            // A null handler means no subscribers. The delegate arrives as an argument, so it is
            // the value read at the call, and a subscriber leaving meanwhile cannot make it null
            // here.
            if (handler != null)
                handler(sender, args);
        }
    }
}

namespace VelteVio.Foundation.JoinToStringExtensions
{
    public static class JoinToStringExtensions
    {
        public static string JoinToString<T>(this IEnumerable<T> source, string separator, Func<T, string> selector)
        {
            // Each item goes through selector first; an empty source gives an empty string.
            return string.Join(separator, System.Linq.Enumerable.Select(source, selector));
        }
    }
}
