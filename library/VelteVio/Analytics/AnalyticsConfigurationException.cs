/*
 * Exception for setup errors: a missing or repeated EventType attribute, unknown context names, or
 * missing required transaction info.
 */
using System;
using System.Runtime.Serialization;

namespace VelteVio.Analytics
{
    [Serializable]
    public class AnalyticsConfigurationException : Exception
    {
        public AnalyticsConfigurationException()
        {
        }

        public AnalyticsConfigurationException(string message) : base(message)
        {
        }

        public AnalyticsConfigurationException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Serialization constructor that goes with the Serializable attribute.
        /// </summary>
        protected AnalyticsConfigurationException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }
}
