/*
 * Plugin that ignores every event; returned by CompositeAnalyticsPlugin.For when given none.
 */
namespace VelteVio.Analytics.Backend
{
    public class NoopAnalyticsPlugin : IAnalyticsPlugin
    {
        public void Event(AnalyticsFullEvent fullEvent)
        {
            // noop
        }
    }
}
