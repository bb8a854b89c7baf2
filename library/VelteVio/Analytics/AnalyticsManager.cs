/*
 * Turns a typed event into an AnalyticsFullEvent and hands it to every configured plugin. The
 * constructor indexes contexts by ctx_name, wraps each plugin with Safe(), combines them through
 * CompositeAnalyticsPlugin.For, and draws one session id shared by all events of this instance.
 * Event<T> gets the event's EventType from the config, enforces or strips transaction info,
 * resolves and validates the requested contexts, then stamps an id and local time. Configuration
 * and validation problems throw to the caller, while exceptions inside plugins are caught and
 * logged by the Safe wrappers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelteVio.Analytics.Backend;
using VelteVio.Foundation;

namespace VelteVio.Analytics
{
    public class AnalyticsManager : IAnalytics
    {
        private readonly IAnalyticsConfig Config;
        private readonly Dictionary<string, IAnalyticsContext> Contexts;
        private readonly INowProvider NowProvider;
        private readonly IAnalyticsPlugin Endpoint;
        private readonly string SessionId;

        public AnalyticsManager(IAnalyticsConfig config, List<IAnalyticsContext> contexts, INowProvider nowProvider, List<IAnalyticsPlugin> endpoints)
        {
            // save stuff
            if (config == null)
                throw new ArgumentNullException("config");
            if (contexts == null)
                throw new ArgumentNullException("contexts");
            if (nowProvider == null)
                throw new ArgumentNullException("nowProvider");
            if (endpoints == null)
                throw new ArgumentNullException("endpoints");

            Config = config;

            // sanity check and keyify the context list
            foreach (var c in contexts)
                if (c == null || String.IsNullOrEmpty(c.ctx_name))
                    throw new AnalyticsConfigurationException(string.Format("null context or ctx name: {0}", c));
            // ToDictionary throws ArgumentException if two contexts share a ctx_name.
            this.Contexts = contexts.ToDictionary(k => k.ctx_name);
            NowProvider = nowProvider;
            // Each plugin is wrapped before composition, so a throwing plugin does not stop the
            // others. A null entry in endpoints makes this throw ArgumentNullException.
            Endpoint = CompositeAnalyticsPlugin.For(endpoints.Select(e => e.Safe()));

            SessionId = Guid.NewGuid().ToString();
        }

        public void Event<T>(T eventData, TransactionInfo transaction, string message) where T : AnalyticsEvent
        {
            var type = Config.EventType<T>();
            // AnalyticsConfig itself throws when the attribute is missing; this check handles
            // other IAnalyticsConfig implementations that return null.
            if (type == null)
                throw new AnalyticsConfigurationException(string.Format("Unknown event {0}", typeof(T)));

            // The requirement is checked before the drop, so an event flagged both ways still
            // needs a non-null transaction, which is then discarded.
            if (this.Config.TransactionInfoRequired(type) && transaction == null)
                throw new AnalyticsConfigurationException(string.Format("Transaction Info for {0} expected. was null", typeof(T)));
            if (this.Config.DropTransactionInfo(type))
                transaction = null;

            var requestedContextNames = Config.GetContextFor(type);
            // All unknown names are collected first so one exception lists them together, e.g.
            // "Unknown context name(s): game, user".
            var unknownContextName =
                from n in requestedContextNames
                where !this.Contexts.ContainsKey(n)
                select n;
            var unknownNames = unknownContextName.ToArray();
            if (unknownNames.Length > 0)
                throw new AnalyticsConfigurationException(String.Format("Unknown context name(s): {0}", String.Join(", ", unknownNames)));

            var contextArray = (
                from k in requestedContextNames
                select Contexts[k]
                ).ToArray();
            // Every context is validated before anything is sent; the first failing Validate
            // throws out of Event and nothing reaches the plugins.
            foreach (var c in contextArray)
                c.Validate();

            var ts = Config.TimestampFormat;
            if (String.IsNullOrEmpty(ts))
                ts = AnalyticsConfig.DefaultTimestampFormat;
            // Each event gets a fresh GUID as its id and the local time rendered with ts.
            this.Endpoint.Event(new AnalyticsFullEvent(Guid.NewGuid().ToString(), SessionId, Config.Prefix, contextArray, NowProvider.LocalNow.ToString(ts), type.type, type.action, message, eventData, transaction));
        }
    }
}
