/*
 * Accepts one typed analytics event together with transaction info and a message string.
 */
using VelteVio.Analytics;

namespace VelteVio.Analytics {

  public interface IAnalytics {

    void Event<T>(T eventData, TransactionInfo transaction, string message) where T : AnalyticsEvent;

  }
}
