/*
 * Exception for bad event data: empty required strings, undefined enum values, and context
 * Validate checks that fail.
 */
using System;
using System.Runtime.Serialization;

namespace VelteVio.Analytics
{
    [Serializable]
    public class AnalyticsValidationException : Exception
    {
        public AnalyticsValidationException()
        {
        }

        public AnalyticsValidationException(string message) : base(message)
        {
        }

        public AnalyticsValidationException(string message, Exception inner) : base(message, inner)
        {
        }

        protected AnalyticsValidationException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }
}
