/*
 * Shorthand overloads of IAnalytics.Event that pass null for whichever of transaction and message
 * is omitted.
 */
namespace VelteVio.Analytics
{
    public static class AnalyticsExtension
    {
        public static void Event<T>(this IAnalytics analytics, T eventData)
            where T : AnalyticsEvent
        {
            analytics.Event(eventData, transaction: null, message: null);
        }

        /// <summary>
        /// A bare null second argument matches both this and the string overload, so it does not
        /// compile without a cast.
        /// </summary>
        public static void Event<T>(this IAnalytics analytics, T eventData, TransactionInfo transaction)
            where T : AnalyticsEvent
        {
            analytics.Event(eventData, transaction: transaction, message: null);
        }

        public static void Event<T>(this IAnalytics analytics, T eventData, string message)
            where T : AnalyticsEvent
        {
            analytics.Event(eventData, transaction: null, message: message);
        }
    }
}
