/*
 * Immutable record of one emitted event as handed to plugins. It holds the event and session ids,
 * prefix, attached contexts, a preformatted timestamp, type and action, an optional message, the
 * event object and an optional transaction. Only this assembly can construct it; AnalyticsManager
 * builds one per event. ToString gives a one-line summary for logs that leaves out null parts.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace VelteVio.Analytics.Backend
{
    public sealed class AnalyticsFullEvent
    {
        public readonly string _eid;
        public readonly string _sid;
        public readonly string _prefix;
        public readonly ReadOnlyCollection<IAnalyticsContext> _ctx; 
        public readonly string _dvce_created_tstamp;
        public readonly string type;
        public readonly string action;
        public readonly string message;
        public readonly AnalyticsEvent _fields;
        // may be null
        public readonly TransactionInfo transaction;
        /// <summary>
        /// Set by the initializer, so every instance carries "1" whatever the constructor receives.
        /// </summary>
        public readonly string _v = "1";

        internal AnalyticsFullEvent(string id, string sessionId, string prefix, IAnalyticsContext[] contexts, string timestamp, string type, string action, string message, AnalyticsEvent data, TransactionInfo transaction)
        {
            this._eid = id;
            this._sid = sessionId;
            this._prefix = prefix;
            // Wraps the given array without copying it; AnalyticsManager passes a freshly built
            // array.
            this._ctx = new ReadOnlyCollection<IAnalyticsContext>(contexts);
            this._dvce_created_tstamp = timestamp;
            this.type = type;
            this.action = action;
            this._fields = data;
            this.transaction = transaction;
            this.message = message;
        }

        public override string ToString()
        {
            var sb = new StringBuilder("[AnalyticsFullEvent: ");
            if (_eid != null)
                sb.AppendFormat("id='{0}', ", _eid);
            if (this.type != null)
                sb.AppendFormat("type='{0}', ", this.type);
            if (this.action != null)
                sb.AppendFormat("action='{0}', ", this.action);
            if (this._dvce_created_tstamp != null)
                sb.AppendFormat("tstamp='{0}', ", this._dvce_created_tstamp);
            if (message != null)
                sb.AppendFormat("message='{0}', ", message);
            if (this._fields != null)
                sb.AppendFormat("data={0}, ", this._fields);
            if (this.transaction != null)
                sb.AppendFormat("transaction={0}, ", this.transaction);
            if (this._ctx != null)
            {
                foreach (var c in this._ctx)
                    if (c != null)
                        sb.AppendFormat("ctx:{0}={1}, ", c.ctx_name, c);
            }
            // Removes the trailing ", " of the last part. If nothing was appended it removes the
            // ": " of the header instead, giving "[AnalyticsFullEvent]".
            sb.Length -= 2;
            return sb.Append("]").ToString();
        }
    }
}
