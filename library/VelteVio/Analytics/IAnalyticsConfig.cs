/*
 * Looks up per-type settings: the event type for a class, its contexts and transaction info rules,
 * plus a prefix and a timestamp format.
 */
using System.Collections.Generic;

namespace VelteVio.Analytics {

  public interface IAnalyticsConfig {

    string Prefix { get; }

    EventType EventType<T>() where T : AnalyticsEvent;

    IList<string> GetContextFor(EventType type);

    bool TransactionInfoRequired(EventType type);

    bool DropTransactionInfo(EventType type);

    string TimestampFormat { get; }

  }

}
