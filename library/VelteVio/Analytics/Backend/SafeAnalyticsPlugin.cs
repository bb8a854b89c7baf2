/*
 * Decorator that forwards each event and logs and swallows any exception, so one failing plugin
 * cannot break its caller or the plugins after it in a composite. Safe() avoids wrapping an
 * already wrapped plugin twice.
 */
using System;
using VelteVio.Foundation;

namespace VelteVio.Analytics.Backend
{
    public class SafeAnalyticsPlugin : IAnalyticsPlugin
    {
        private static readonly ILogger Log = LogManager.GetLogger<SafeAnalyticsPlugin>();
        private readonly IAnalyticsPlugin Forward;

        public SafeAnalyticsPlugin(IAnalyticsPlugin forward)
        {
            if (forward == null)
                throw new ArgumentNullException("forward");
            Forward = forward;
        }

        public void Event(AnalyticsFullEvent fullEvent)
        {
            try
            {
                Forward.Event(fullEvent);
            }
            catch (Exception e)
            {
                Log.LogException(e);
            }
        }
    }

    public static class SafeAnalyticsPluginExt
    {
        public static IAnalyticsPlugin Safe(this IAnalyticsPlugin plugin)
        {
            // A null plugin is not a SafeAnalyticsPlugin, so it reaches the constructor and throws
            // ArgumentNullException.
            return plugin is SafeAnalyticsPlugin ? plugin : new SafeAnalyticsPlugin(plugin);
        }
    }
}
