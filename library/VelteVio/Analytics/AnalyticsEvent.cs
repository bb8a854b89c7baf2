/*
 * Base class for all event payloads; the protected constructor limits creation to subclasses.
 * Check gives subclass constructors argument guards that throw AnalyticsValidationException.
 */
using System;

namespace VelteVio.Analytics
{
    public abstract class AnalyticsEvent
    {
        protected AnalyticsEvent() {}

        protected static class Check
        {
            public static void NotEmpty(string value, string name)
            {
                if (String.IsNullOrEmpty(value))
                    throw new AnalyticsValidationException(string.Format("{0} must not be empty", name));
            }

            /// <summary>
            /// The struct constraint admits any struct, so a non-enum T is reported as
            /// AnalyticsConfigurationException. Example: Check.Enum((MatchEndEvent.Outcome)7,
            /// "outcome") throws "outcome: undefined value 7 for
            /// VelteVio.Analytics.Events.MatchEndEvent+Outcome".
            /// </summary>
            public static void Enum<T>(T value, string name)
                where T : struct
            {
                if (!typeof(T).IsEnum)
                    throw new AnalyticsConfigurationException(string.Format("{0} must be an enum type", typeof(T)));
                if (!System.Enum.IsDefined(typeof(T), value))
                    throw new AnalyticsValidationException(string.Format("{2}: undefined value {0} for {1}", value, typeof(T), name));
            }
        }
    }
}
