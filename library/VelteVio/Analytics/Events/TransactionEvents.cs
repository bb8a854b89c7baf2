/*
 * Exchange events for conversion, advertising and virtual goods, each attaching the user, app and
 * device contexts; none of them requires a TransactionInfo.
 */
namespace VelteVio.Analytics.Events
{
    [EventType("exchange", "conversion", DefaultContexts = new[] { "user", "app", "device" })]
    public class TransactionConversionEvent : AnalyticsEvent
    {
    }

    [EventType("exchange", "adv", DefaultContexts = new[] { "user", "app", "device" })]
    public class TransactionAdvEvent : AnalyticsEvent
    {
        // Unlike the other fields here, a settable property with no check, so it may be null or
        // empty.
        public string adv_source { get; set; }
    }

    [EventType("exchange", "virtual good", DefaultContexts = new[] { "user", "app", "device" })]
    public class TransactionVirtualGoodEvent : AnalyticsEvent
    {
        public readonly string item_id;
        public readonly string item_type;

        // Both arguments must be non-empty, and itemId is checked first.
        public TransactionVirtualGoodEvent(string itemId, string itemType)
        {
            Check.NotEmpty(itemId, "itemId");
            Check.NotEmpty(itemType, "itemType");

            this.item_id = itemId;
            this.item_type = itemType;
        }
    }
}
