/*
 * Defines special event actions: join, leave, redeem prize, attempt and progress. Each has user,
 * app and device contexts, and none requires transaction info. Every constructor requires a
 * non-empty special_event_id. Redeem prize adds a rank, attempt adds a value, and progress adds a
 * score.
 */
namespace VelteVio.Analytics.Events {
  [EventType("special event", "join", DefaultContexts = new[] { Ctx.User, Ctx.App, Ctx.Device })]
  public class SpecialEventJoinEvent : AnalyticsEvent {
    public readonly string special_event_id;

    public SpecialEventJoinEvent(string special_event_id) {
      Check.NotEmpty(special_event_id, "special_event_id");
      this.special_event_id = special_event_id;
    }
  }

  /// <summary>
  /// Leave carries only the event id, the same as join.
  /// </summary>
  [EventType("special event", "leave", DefaultContexts = new[] { Ctx.User, Ctx.App, Ctx.Device })]
  public class SpecialEventLeaveEvent : AnalyticsEvent {
    public readonly string special_event_id;

    public SpecialEventLeaveEvent(string special_event_id) {
      Check.NotEmpty(special_event_id, "special_event_id");
      this.special_event_id = special_event_id;
    }
  }

  [EventType("special event", "redeem prize", DefaultContexts = new[] { Ctx.User, Ctx.App, Ctx.Device })]
  public class SpecialEventRedeemPrizeEvent : AnalyticsEvent {
    public readonly string special_event_id;
    // rank accepts any int, since neither range nor sign is checked.
    public readonly int rank;

    public SpecialEventRedeemPrizeEvent(string special_event_id, int rank) {
      Check.NotEmpty(special_event_id, "special_event_id");
      this.special_event_id = special_event_id;
      this.rank = rank;
    }
  }

  [EventType("special event", "attempt", DefaultContexts = new[] { Ctx.User, Ctx.App, Ctx.Device })]
  public class SpecialEventAttemptEvent : AnalyticsEvent {
    public readonly string special_event_id;
    // value is stored as given, zero and negatives included.
    public readonly int value;

    public SpecialEventAttemptEvent(string special_event_id, int value) {
      Check.NotEmpty(special_event_id, "special_event_id");
      this.special_event_id = special_event_id;
      this.value = value;
    }
  }

  [EventType("special event", "progress", DefaultContexts = new[] { Ctx.User, Ctx.App, Ctx.Device })]
  public class SpecialEventProgressEvent : AnalyticsEvent {
    public readonly string special_event_id;
    // score is stored as passed in, with no bound and no comparison against earlier values.
    public readonly int score;

    public SpecialEventProgressEvent(string special_event_id, int score) {
      Check.NotEmpty(special_event_id, "special_event_id");
      this.special_event_id = special_event_id;
      this.score = score;
    }
  }
}
