/*
 * Fans one event out to several plugins in list order. For returns a no-op plugin for null or
 * empty input, the plugin itself when there is exactly one, and a composite for two or more. The
 * composite catches nothing, so a throwing plugin stops the ones after it unless each was wrapped
 * beforehand.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace VelteVio.Analytics.Backend
{
    public class CompositeAnalyticsPlugin : IAnalyticsPlugin
    {
        private readonly ReadOnlyCollection<IAnalyticsPlugin> Forward;

        private CompositeAnalyticsPlugin(IList<IAnalyticsPlugin> forward)
        {
            if (forward == null)
                throw new ArgumentNullException("forward");

            // Copies the list, so later changes to the caller's list do not affect forwarding.
            Forward = forward.ToList().AsReadOnly();
        }

        public void Event(AnalyticsFullEvent fullEvent)
        {
            foreach (var plugin in Forward)
                plugin.Event(fullEvent);
        }

        public static IAnalyticsPlugin For(IEnumerable<IAnalyticsPlugin> plugins)
        {
            if (plugins == null)
                return new NoopAnalyticsPlugin();

            var list = plugins.ToList();
            if (list.Count == 0)
                return new NoopAnalyticsPlugin();
            if (list.Count == 1)
                return list[0];
            return new CompositeAnalyticsPlugin(list);
        }
    }
}
