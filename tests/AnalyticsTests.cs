/*
 * Tests an analytics pipeline from event to plugin. A manager is built from fixed contexts, a
 * fixed clock and a list of plugins. It turns each event into a full event and hands it to every
 * plugin, or refuses it by throwing before any plugin sees it. A wrapper decides whether those
 * refusals reach the caller. The later tests add a batching plugin that keeps events in a
 * persistence store, posts them to a local collector over HTTP and removes them from the store
 * once sent; these tests poll until the sends settle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Scopa.Stubs;
using VelteVio.Analytics;
using VelteVio.Analytics.Backend;
using VelteVio.Analytics.Backend.SolteVan;
using VelteVio.Analytics.Contexts;
using VelteVio.Analytics.Events;
using VelteVio.DataModel;
using VelteVio.DataModel.Analytics;
using VelteVio.Foundation;
using VelteVio.Foundation.Async;
using VelteVio.Foundation.Async.Http;
using Xunit;

namespace Scopa.Tests
{
    public class AnalyticsTests
    {
        /// <summary>
        /// Test user that the user context reads through a lambda; the refusal test gives it an
        /// empty UserId to provoke a validation error.
        /// </summary>
        class Player : IUser
        {
            public string UserId { get; set; }
            public string Username { get; set; }
            public long Coins { get; set; }
            public long Experience { get; set; }
            public int Level { get; set; }
            public DateTime JoinDate { get; set; }
            public int ClusterId { get; set; }
        }

        /// <summary>
        /// Game context whose OnValidate does nothing, so it raises no objection of its own; the
        /// missing-context case removes it by type.
        /// </summary>
        class Table : GameContext
        {
            public string mode = "scopone";
            protected override void OnValidate() { }
        }

        /// <summary>
        /// Fixed local time, so the device timestamp on every event is known in advance; its 10
        /// milliseconds come out as .010 under the config's .fff pattern.
        /// </summary>
        class Clock : INowProvider
        {
            public DateTime LocalNow { get { return new DateTime(2024, 5, 6, 7, 8, 9, 10); } }
        }

        /// <summary>
        /// Keeps every full event it receives, in order, so tests can check what arrived and that
        /// the same object reached several plugins.
        /// </summary>
        class Recorder : IAnalyticsPlugin
        {
            public List<AnalyticsFullEvent> Events = new List<AnalyticsFullEvent>();
            public void Event(AnalyticsFullEvent fullEvent) { Events.Add(fullEvent); }
        }

        /// <summary>
        /// Fails on every event; it sits between two recorders to show that one plugin's exception
        /// does not stop delivery to the plugins after it.
        /// </summary>
        class Thrower : IAnalyticsPlugin
        {
            public void Event(AnalyticsFullEvent fullEvent) { throw new InvalidOperationException("plugin down"); }
        }

        /// <summary>
        /// In-memory store keyed by event id, so saving the same id twice overwrites. The lock
        /// guards the dictionary because the tests poll it while the plugin may be using it from
        /// other threads. Load returns a copy, so it can be enumerated while entries are being
        /// deleted.
        /// </summary>
        class MemoryPersistence : IAnalyticsPersistence
        {
            public readonly Dictionary<string, StoredEvent> Events = new Dictionary<string, StoredEvent>();
            public IEnumerable<StoredEvent> Load() { lock (Events) return Events.Values.ToList(); }
            public void Save(StoredEvent se) { lock (Events) Events[se.Id] = se; }
            public void Delete(string eventId) { lock (Events) Events.Remove(eventId); }
        }

        class SolteVanConfig : ISolteVanConfig
        {
            public int BatchCount { get; set; }
            public TimeSpan BatchDelay { get; set; }
        }

        /// <summary>
        /// Event type with nothing declared on it; the refusal test expects the manager to reject
        /// it as a configuration error.
        /// </summary>
        class NoAttributeEvent : AnalyticsEvent { }

        static readonly Player Mario = new Player { UserId = "u1", Username = "mario", Coins = 5, Level = 3, JoinDate = new DateTime(2020, 1, 2) };

        /// <summary>
        /// Builds the contexts in the order app, device, game, user, then drops any context whose
        /// exact type appears in skip; a null skip keeps all four. The user is read through a
        /// lambda, so the context sees whichever Player was passed.
        /// </summary>
        static AnalyticsManager Manager(Player user, IEnumerable<IAnalyticsContext> skip, params IAnalyticsPlugin[] plugins)
        {
            var config = new AnalyticsConfig("scopa", "yyyy-MM-dd HH:mm:ss.fff");
            var contexts = new List<IAnalyticsContext> { new VelteVio.Analytics.Contexts.AppContext("it.scopa", "1.0"), new DeviceContext("d1", "phone", "android", "14", "it"), new Table(), new UserContext<Player>(() => user, config) };
            return new AnalyticsManager(config, contexts.Where(c => skip == null || !skip.Any(s => s.GetType() == c.GetType())).ToList(), new Clock(), plugins.ToList());
        }

        [Fact]
        public void EventReachesEveryPluginWithItsContexts()
        {
            var first = new Recorder();
            var last = new Recorder();
            // The thrower sits between the two recorders; the event carries transaction info and
            // the message gg.
            Manager(Mario, null, first, new Thrower(), last).Event(new MatchEndEvent(MatchEndEvent.Outcome.won), new TransactionInfo { coins = 10 }, "gg");

            var e = Assert.Single(first.Events);
            Assert.Same(e, Assert.Single(last.Events));
            Assert.Equal(new[] { "gameplay", "end match", "won", "gg", "2024-05-06 07:08:09.010" }, new[] { e.type, e.action, ((MatchEndEvent)e._fields).outcome, e.message, e._dvce_created_tstamp });
            // The contexts come out in a different order from the list given to Manager: user
            // first and device last.
            Assert.Equal(new[] { "user", "game", "app", "device" }, e._ctx.Select(c => c.ctx_name));
            Assert.Equal("mario", ((UserContext<Player>)e._ctx[0]).user_name);
            Assert.False(string.IsNullOrEmpty(e._sid));
        }

        [Theory]
        [InlineData("no attribute", typeof(AnalyticsConfigurationException))]
        [InlineData("missing context", typeof(AnalyticsConfigurationException))]
        [InlineData("no transaction", typeof(AnalyticsConfigurationException))]
        [InlineData("empty user id", typeof(AnalyticsValidationException))]
        public void RefusedEventsReachNoPlugin(string fault, Type expected)
        {
            var plugin = new Recorder();
            // Each fault case changes exactly one input: an empty user id, a manager without the
            // game context, an event with no attribute, or a start event sent without transaction
            // info.
            var user = fault == "empty user id" ? new Player { UserId = "", Username = "x" } : Mario;
            var manager = Manager(user, fault == "missing context" ? new IAnalyticsContext[] { new Table() } : null, plugin);
            Action send = () => manager.Event(new MatchEndEvent(MatchEndEvent.Outcome.lost), new TransactionInfo(), null);
            if (fault == "no attribute")
                send = () => manager.Event(new NoAttributeEvent());
            if (fault == "no transaction")
                send = () => manager.Event(new MatchStartEvent());

            Assert.Throws(expected, send);
            // The refusal must happen before dispatch, so in every case the recorder stays empty.
            Assert.Empty(plugin.Events);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void WrapperSwallowsUnlessRethrow(bool rethrow)
        {
            // A MatchStartEvent without transaction info is refused with a configuration error, as
            // in the previous test. The wrapper must swallow it when rethrow is false and let that
            // exception out when rethrow is true.
            var wrapper = new AnalyticsWrapper(Manager(Mario, null, new Recorder()), rethrow);
            var error = Record.Exception(() => wrapper.Event(new MatchStartEvent()));
            Assert.Equal(rethrow, error is AnalyticsConfigurationException);
        }

        /// <summary>
        /// Binding to port 0 makes the OS pick a free loopback port; the listener is then stopped
        /// so the collector can bind that port.
        /// </summary>
        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// Each batch is sent up to retryAttempts times in all, 0.05 s apart: with 2 attempts, one
        /// failure is recovered and two are not. A partly filled batch is flushed after the
        /// one-second batch delay.
        /// </summary>
        static VelteVioAnalyticsPlugin CollectorPlugin(Collector collector, IAnalyticsPersistence persistence, int batchCount, int retryAttempts)
        {
            var sender = new SendEventBatchCommandHandler(new SendEventBatchCommandHandler.Config { Url = collector.Url, RetryAttempts = retryAttempts, RetryDelay = 0.05f }, new NetHttpClient(), new PromiseTimer());
            return new VelteVioAnalyticsPlugin(new SolteVanConfig { BatchCount = batchCount, BatchDelay = TimeSpan.FromSeconds(1) }, persistence, new BatcherManager(), sender, new JsonNetSerializer<AnalyticsFullEvent>());
        }

        /// <summary>
        /// Polls up to 100 times at 50 ms, about five seconds, then asserts once more, so a timeout
        /// fails with the condition still false.
        /// </summary>
        static void Eventually(Func<bool> done)
        {
            for (var i = 0; i < 100 && !done(); i++)
                Thread.Sleep(50);
            Assert.True(done());
        }

        [Fact]
        public void EventsReachTheCollectorInBatches()
        {
            using (var collector = new Collector(FreePort()))
            {
                var persistence = new MemoryPersistence();
                var manager = Manager(Mario, null, CollectorPlugin(collector, persistence, 2, 3));
                // With a batch count of 2, the first two events fill a batch that is sent at once;
                // the third stays in persistence until the batch delay passes.
                manager.Event(new MatchEndEvent(MatchEndEvent.Outcome.won), new TransactionInfo());
                manager.Event(new MatchRematchEvent());
                manager.Event(new MatchLeftEvent());

                Eventually(() => collector.Bodies.Count == 1 && persistence.Events.Count == 1);
                Eventually(() => collector.Bodies.Count == 2 && persistence.Events.Count == 0);
                // Each body holds one JSON event per line, so splitting on newlines counts the
                // events per batch: 2, then 1.
                var lines = collector.Bodies.Select(b => b.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)).ToList();
                Assert.Equal(new[] { 2, 1 }, lines.Select(l => l.Length));
                Assert.Contains("\"action\":\"end match\"", lines[0][0]);
                // The single line in the second batch is the MatchLeftEvent, and it still carries
                // the user context's name.
                Assert.Contains("\"user_name\":\"mario\"", lines[1][0]);
            }
        }

        [Theory]
        [InlineData(1, 2, 1)]
        [InlineData(2, 2, 0)]
        public void PersistedEventsAreRetriedAndDeletedOnceSent(int failures, int attempts, int delivered)
        {
            using (var collector = new Collector(FreePort()))
            {
                var persistence = new MemoryPersistence();
                // e1 is saved before the plugin is created, so the plugin finds it already in
                // persistence.
                persistence.Save(new StoredEvent("e1", "{\"type\":\"earlier\"}"));
                // The collector refuses the next failures requests. With 1 failure and 2 attempts,
                // the retry of e1 succeeds; with 2 failures both attempts fail and e1 stays
                // persisted.
                collector.FailNext(failures);
                // The later event's batch is sent once e1's batch has been handled.
                Manager(Mario, null, CollectorPlugin(collector, persistence, 1, attempts)).Event(new MatchRematchEvent());

                // Expected ids left in persistence: none once e1 is delivered, otherwise e1 alone.
                // The later event is sent in both cases, so the collector receives delivered + 1
                // bodies.
                var kept = delivered == 1 ? new string[0] : new[] { "e1" };
                Eventually(() => collector.Bodies.Count == delivered + 1 && persistence.Load().Select(e => e.Id).SequenceEqual(kept));
            }
        }
    }
}
