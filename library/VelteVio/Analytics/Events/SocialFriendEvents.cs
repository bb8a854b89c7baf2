/*
 * Defines social events, each keyed by one other user's id and tagged with user, app and device
 * contexts. Every constructor rejects an empty id through Check.NotEmpty and stores it in a
 * readonly field. The field name gives the direction: to for requests and sent gifts, from for
 * declines and accepts, from_user for received gifts, and user_id for unblock.
 */
namespace VelteVio.Analytics.Events {
  [EventType("social", "unblock", DefaultContexts = new[] { Ctx.User, Ctx.App, Ctx.Device })]
  public class SocialUnblockEvent : AnalyticsEvent {
    public readonly string user_id;

    public SocialUnblockEvent(string userId) {
      Check.NotEmpty(userId, "userId");
      user_id = userId;
    }
  }

  [EventType("social", "friend request", DefaultContexts = new[] { Ctx.User, Ctx.App, Ctx.Device })]
  public class SocialFriendRequestEvent : AnalyticsEvent {
    public readonly string to;

    public SocialFriendRequestEvent(string to) {
      Check.NotEmpty(to, "to");
      this.to = to;
    }
  }

  [EventType("social", "friend decline", DefaultContexts = new[] { Ctx.User, Ctx.App, Ctx.Device })]
  public class SocialFriendDeclineEvent : AnalyticsEvent {
    public readonly string from;

    public SocialFriendDeclineEvent(string from) {
      Check.NotEmpty(from, "from");
      this.from = from;
    }
  }

  [EventType("social", "friend accept", DefaultContexts = new[] { Ctx.User, Ctx.App, Ctx.Device })]
  public class SocialFriendAcceptEvent : AnalyticsEvent {
    public readonly string from;

    public SocialFriendAcceptEvent(string from) {
      Check.NotEmpty(from, "from");
      this.from = from;
    }
  }

  /// <summary>
  /// Sending and receiving gifts are the only social events here that set TransactionInfoRequired.
  /// </summary>
  [EventType("social", "send gift", DefaultContexts = new[] { Ctx.User, Ctx.App, Ctx.Device }, TransactionInfoRequired = true)]
  public class SocialSendGiftEvent : AnalyticsEvent {
    public readonly string to;

    public SocialSendGiftEvent(string to) {
      Check.NotEmpty(to, "to");
      this.to = to;
    }
  }

  /// <summary>
  /// The received gift stores its sender as from_user, not as from like the friend events do.
  /// </summary>
  [EventType("social", "receive gift", DefaultContexts = new[] { Ctx.User, Ctx.App, Ctx.Device }, TransactionInfoRequired = true)]
  public class SocialReceiveGiftEvent : AnalyticsEvent {
    public readonly string from_user;

    public SocialReceiveGiftEvent(string fromUser) {
      Check.NotEmpty(fromUser, "fromUser");
      from_user = fromUser;
    }
  }

}
