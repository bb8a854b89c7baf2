/*
 * Declares on an event class its type and action, whether transaction info is required or dropped,
 * and its own default context names; AnalyticsConfig reads it by reflection.
 */
using System;

namespace VelteVio.Analytics
{
    /// <summary>
    /// Inherited means a subclass of an annotated event reuses this attribute unless it declares
    /// its own.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class EventTypeAttribute : Attribute
    {
        private readonly string type;
        public string Type { get { return this.type; } }

        private readonly string action;
        public string Action { get { return this.action; } }

        public bool TransactionInfoRequired { get; set; }

        public bool DropTransactionInfo { get; set; }

        public string[] DefaultContexts { get; set; }

        public EventTypeAttribute(string type, string action)
        {
            this.type = type;
            this.action = action;
        }
    }
}
