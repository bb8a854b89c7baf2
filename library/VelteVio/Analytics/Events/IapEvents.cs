/*
 * Defines the start and the end of an in-app purchase. Both carry sku, price, net and currency:
 * sku and currency must be non-empty, and the amounts are not checked. Outside its class
 * hierarchy, the end event can only be built through the Succeeded, Canceled and Failed factories.
 * Each factory fixes the status and decides whether order id and reason are set.
 */
namespace VelteVio.Analytics.Events {

  [EventType("iap", "start purchase", DefaultContexts = new[] { Ctx.User, Ctx.App, Ctx.Device })]
  public class IapStartPurchaseEvent : AnalyticsEvent {
    public readonly string sku;
    public readonly float price;
    public readonly float net;
    public readonly string currency;

    public IapStartPurchaseEvent(string sku, float price, float net, string currency) {
      Check.NotEmpty(sku, "sku");
      Check.NotEmpty(currency, "currency");

      this.sku = sku;
      this.price = price;
      this.net = net;
      this.currency = currency;
    }
  }

  [EventType("iap", "end purchase", DefaultContexts = new[] { Ctx.User, Ctx.App, Ctx.Device }, TransactionInfoRequired = true)]
  public class IapEndPurchaseEvent : AnalyticsEvent {
    public enum Status { Succeeded, Canceled, Failed }

    public readonly string sku;
    public readonly float price;
    public readonly float net;
    public readonly string currency;

    public readonly string status;
    public readonly string order_id;
    public readonly string reason;

    protected IapEndPurchaseEvent(
        string sku, float price, float net, string currency,
        Status status, string orderId, string reason
      ) {
      Check.NotEmpty(sku, "sku");
      Check.NotEmpty(currency, "currency");
      Check.Enum(status, "status");

      this.sku = sku;
      this.price = price;
      this.net = net;
      this.currency = currency;
      // After Check.Enum has checked the status, it is stored as lowercase text, so
      // Status.Canceled becomes "canceled".
      this.status = status.ToString().ToLowerInvariant();
      this.order_id = orderId;
      this.reason = reason;
    }

    public static IapEndPurchaseEvent Succeeded(string sku, float price, float net, string currency, string orderId) {
      // Only a successful purchase needs an order id. It is checked before the shared constructor
      // checks sku and currency.
      Check.NotEmpty(orderId, "orderId");
      return new IapEndPurchaseEvent(sku, price, net, currency, Status.Succeeded, orderId, null);
    }

    public static IapEndPurchaseEvent Canceled(string sku, float price, float net, string currency) {
      // A canceled event leaves both order_id and reason null.
      return new IapEndPurchaseEvent(sku, price, net, currency, Status.Canceled, null, null);
    }

    public static IapEndPurchaseEvent Failed(string sku, float price, float net, string currency, string reason) {
      // The failure reason is passed through unchecked and may be null.
      return new IapEndPurchaseEvent(sku, price, net, currency, Status.Failed, null, reason);
    }
  }
}
