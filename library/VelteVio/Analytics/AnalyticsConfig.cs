/*
 * Maps each event class to its EventType, read from the EventTypeAttribute on that class. For each
 * EventType it also keeps whether transaction info is required or dropped, and which context names
 * to attach. EventType<T>() must run for a class before the three lookup methods know its type;
 * until then they answer null or false. Results are cached per class, so reflection runs once per
 * event class per instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VelteVio.Analytics
{
    public class AnalyticsConfig : IAnalyticsConfig
    {
        /// <summary>
        /// Local time with milliseconds, where zzz appends the UTC offset such as +02:00.
        /// AnalyticsManager falls back to this format when TimestampFormat is null or empty.
        /// </summary>
        public const string DefaultTimestampFormat = "yyyy-MM-ddTHH:mm:ss.fffzzz";

        private readonly string prefix;
        private string timestampFormat;
        /// <summary>
        /// Extra context names appended to every event's attribute contexts; never null after
        /// construction.
        /// </summary>
        private readonly string[] defaultIncludedContexts;

        private readonly Dictionary<Type, EventType> eventTypeCache = new Dictionary<Type, EventType>();
        /// <summary>
        /// Filled by EventType&lt;T&gt;() and keyed by EventType value equality, so lookups work
        /// with any equal EventType instance, not just the cached one.
        /// </summary>
        private readonly Dictionary<EventType, EventDefaultInfo> eventTypeInfo = new Dictionary<EventType, EventDefaultInfo>();

        public AnalyticsConfig(string prefix, string timestampFormat = DefaultTimestampFormat, string[] defaultIncludedContexts = null)
        {
            // Only null is rejected; an empty prefix is kept as is.
            if (prefix == null)
                throw new ArgumentNullException("prefix");
            this.prefix = prefix;
            // Not checked, so a null format is stored and left to the reader of TimestampFormat.
            this.TimestampFormat = timestampFormat;
            this.defaultIncludedContexts = defaultIncludedContexts ?? new string[0];
        }

        public string TimestampFormat
        {
            get { return this.timestampFormat; }
            set { this.timestampFormat = value; }
        }

        private string[] DefaultIncludedContexts
        {
            get { return this.defaultIncludedContexts; }
        }

        public string Prefix
        {
            get { return this.prefix; }
        }

        public virtual EventType EventType<T>() where T : AnalyticsEvent
        {
            var t = typeof(T);
            // A cache hit returns the stored EventType without touching eventTypeInfo again.
            if (this.eventTypeCache.ContainsKey(t))
                return this.eventTypeCache[t];
            // Inherited lookup, so a subclass of an annotated event class resolves through its
            // base's attribute.
            var attrObjects = t.GetCustomAttributes(typeof(EventTypeAttribute), true);
            if (attrObjects == null || attrObjects.Length == 0)
            {
                throw new AnalyticsConfigurationException(string.Format("EventType attribute not found on {0}", t));
            }
            if (attrObjects.Length > 1)
                throw new AnalyticsConfigurationException(string.Format("multiple EventType attribute found on {0}", t));
            var attr = (EventTypeAttribute)attrObjects[0];
            var r = new EventType(attr.Type, attr.Action);
            // Info is written before the cache entry, so a class found in the cache always has its
            // info present.
            this.eventTypeInfo[r] = new EventDefaultInfo(attr, DefaultIncludedContexts);
            this.eventTypeCache[t] = r;
            return r;
        }

        public virtual IList<string> GetContextFor(EventType type)
        {
            // Null for types never resolved through EventType<T>().
            return this.eventTypeInfo.ContainsKey(type) ? this.eventTypeInfo[type].contexts : null;
        }

        public virtual bool TransactionInfoRequired(EventType type)
        {
            return this.eventTypeInfo.ContainsKey(type) ? this.eventTypeInfo[type].transactionInfoRequired : false;
        }

        public virtual bool DropTransactionInfo(EventType type)
        {
            return this.eventTypeInfo.ContainsKey(type) ? this.eventTypeInfo[type].dropTransactionInfo : false;
        }

        private class EventDefaultInfo
        {
            public readonly bool transactionInfoRequired;
            public readonly bool dropTransactionInfo;
            public readonly string[] contexts;

            public EventDefaultInfo(EventTypeAttribute from, string[] plusContexts)
            {
                this.transactionInfoRequired = from.TransactionInfoRequired;
                this.dropTransactionInfo = from.DropTransactionInfo;
                // Attribute contexts come first, then the configured extras, with repeats removed:
                // {"user","app","device"} plus {"app","session"} gives user, app, device, session.
                this.contexts = (from.DefaultContexts ?? new string[0]).Concat(plusContexts).Distinct().ToArray();
            }
        }
    }
}
