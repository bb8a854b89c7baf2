/*
 * Decorator for IAnalytics that logs every exception thrown by the wrapped instance. Unless
 * rethrow is set, it then swallows the exception so analytics failures do not reach the caller.
 */
using System;
using VelteVio.Analytics.Backend;
using VelteVio.Foundation;

namespace VelteVio.Analytics
{
    public class AnalyticsWrapper : IAnalytics
    {
        private static readonly ILogger Log = LogManager.GetLogger<AnalyticsWrapper>();

        private readonly IAnalytics analytics;
        private readonly bool rethrow;

        public AnalyticsWrapper(IAnalytics analytics, bool rethrow)
        {
            if (analytics == null)
                throw new ArgumentNullException("analytics");
            this.analytics = analytics;
            this.rethrow = rethrow;
        }

        public void Event<T>(T eventData, TransactionInfo transaction, string message) where T : AnalyticsEvent
        {
            try
            {
                analytics.Event(eventData, transaction, message);
            }
            catch (Exception e)
            {
                Log.LogException(e);
                // A bare throw rethrows the same exception with its original stack trace, after it
                // has been logged.
                if (rethrow)
                    throw;
            }
        }
    }
}
