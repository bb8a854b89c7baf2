/*
 * Defines global analytics events. Each is tagged with category global, an action name, and the
 * user, app and device contexts by default. Most constructors check their required strings with
 * Check.NotEmpty and store the values in readonly snake_case fields; optional values are settable
 * properties. Achievement, levelup and redeem bonus also set TransactionInfoRequired.
 */
namespace VelteVio.Analytics.Events {

  /// <summary>
  /// Takes no constructor arguments, so every field is an optional settable property.
  /// notification_delay is a nullable int, which keeps an unset delay apart from a delay of 0.
  /// </summary>
  [EventType("global", "open app", DefaultContexts = new[] { Ctx.User, Ctx.App, Ctx.Device })]
  public class GlobalOpenAppEvent : AnalyticsEvent {
    public string deeplink { get; set; }
    public string notification_id { get; set; }
    public string notification_campaign { get; set; }
    public string notification_data { get; set; }
    public string notification_type { get; set; }
    public int? notification_delay { get; set; }
  }

  /// <summary>
  /// Both step names must be non-empty. The flow id accepts any long value, including 0 and
  /// negatives.
  /// </summary>
  [EventType("global", "access flow", DefaultContexts = new[] { Ctx.User, Ctx.App, Ctx.Device })]
  public class GlobalAccessFlowEvent : AnalyticsEvent {
    public readonly long access_flow_id;
    public readonly string prev_step;
    public readonly string curr_step;

    public GlobalAccessFlowEvent(long accessFlowId, string prevStep, string currStep) {
      Check.NotEmpty(prevStep, "prevStep");
      Check.NotEmpty(currStep, "currStep");

      access_flow_id = accessFlowId;
      prev_step = prevStep;
      curr_step = currStep;
    }
  }

  [EventType("global", "open chest", DefaultContexts = new[] { Ctx.User, Ctx.App, Ctx.Device })]
  public class GlobalOpenChestEvent : AnalyticsEvent {
    public readonly string chest_type;

    public GlobalOpenChestEvent(string chestType) {
      Check.NotEmpty(chestType, "chestType");
      chest_type = chestType;
    }
  }

  /// <summary>
  /// social_network_name and is_first_login are fixed at construction. time_since_guest is a
  /// settable property and stays 0 unless a caller assigns it.
  /// </summary>
  [EventType("global", "login social", DefaultContexts = new[] { Ctx.User, Ctx.App, Ctx.Device })]
  public class GlobalLoginSocialEvent : AnalyticsEvent {
    public readonly string social_network_name;
    public readonly bool is_first_login;

    public long time_since_guest { get; set; }

    public GlobalLoginSocialEvent(string socialNetworkName, bool isFirstLogin) {
      Check.NotEmpty(socialNetworkName, "socialNetworkName");

      social_network_name = socialNetworkName;
      is_first_login = isFirstLogin;
    }
  }

  [EventType("global", "logout social", DefaultContexts = new[] { Ctx.User, Ctx.App, Ctx.Device })]
  public class GlobalLogoutSocialEvent : AnalyticsEvent {
    public readonly string social_network_name;

    public GlobalLogoutSocialEvent(string socialNetworkName) {
      Check.NotEmpty(socialNetworkName, "socialNetworkName");
      social_network_name = socialNetworkName;
    }
  }

  /// <summary>
  /// Unlike open chest or the login events, this type sets TransactionInfoRequired, as levelup and
  /// redeem bonus below also do.
  /// </summary>
  [EventType("global", "achievement", DefaultContexts = new[] { Ctx.User, Ctx.App, Ctx.Device }, TransactionInfoRequired = true)]
  public class GlobalAchievementEvent : AnalyticsEvent {
    public readonly string achievement_id;

    public GlobalAchievementEvent(string achievementId) {
      Check.NotEmpty(achievementId, "achievementId");
      achievement_id = achievementId;
    }
  }

  [EventType("global", "levelup", DefaultContexts = new[] { Ctx.User, Ctx.App, Ctx.Device }, TransactionInfoRequired = true)]
  public class GlobalLevelUpEvent : AnalyticsEvent {
    public readonly int level;

    // Any int is accepted as the level, since no range is checked.
    public GlobalLevelUpEvent(int level) {
      this.level = level;
    }
  }

  /// <summary>
  /// Pick bonus and redeem bonus have the same two fields, but neither constructor checks them, so
  /// a null or empty type and subtype pass. Only redeem bonus requires transaction info.
  /// </summary>
  [EventType("global", "pick bonus", DefaultContexts = new[] { Ctx.User, Ctx.App, Ctx.Device })]
  public class GlobalPickBonusEvent : AnalyticsEvent {
    public readonly string bonus_type;
    public readonly string bonus_subtype;

    public GlobalPickBonusEvent(string type, string subtype) {
      bonus_type = type;
      bonus_subtype = subtype;
    }
  }

  [EventType("global", "redeem bonus", DefaultContexts = new[] { Ctx.User, Ctx.App, Ctx.Device }, TransactionInfoRequired = true)]
  public class GlobalRedeemBonusEvent : AnalyticsEvent {
    public readonly string bonus_type;
    public readonly string bonus_subtype;

    public GlobalRedeemBonusEvent(string type, string subtype) {
      bonus_type = type;
      bonus_subtype = subtype;
    }
  }

}
