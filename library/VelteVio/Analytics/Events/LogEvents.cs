/*
 * Defines log events for exceptions, network pings, expected events, the start and end of
 * recovery, and pause and resume, all with app, device and user contexts. Several constructors
 * check their arguments, and bad scope arrays raise AnalyticsValidationException. Some extra
 * fields stay public and writable so callers can fill them after construction.
 */
using System;
using System.Linq;

namespace VelteVio.Analytics.Events {
  [EventType("log", "exception", DefaultContexts = new[] { Ctx.App, Ctx.Device, Ctx.User })]
  public class LogExceptionEvent : AnalyticsEvent {
    public readonly string message;
    // The constructor does not set stacktrace, so it stays null unless assigned.
    public string stacktrace;

    public LogExceptionEvent(string message) {
      Check.NotEmpty(message, "message");
      this.message = message;
    }
  }

  [EventType("log", "network", DefaultContexts = new[] { Ctx.App, Ctx.Device, Ctx.User })]
  public class LogNetworkEvent : AnalyticsEvent {
    public string network_type;
    public readonly System.Collections.Generic.IDictionary<string, float> ping;

    // Each ping is keyed by its position as text, so pings 30 and 45 give {"0": 30, "1": 45}. With
    // no pings or a null array, ping stays null rather than empty.
    public LogNetworkEvent(params float[] pings) {
      if (pings != null && pings.Length > 0) {
        ping = new System.Collections.Generic.Dictionary<string, float>();
        for (int i = 0; i < pings.Length; i++)
          ping[i.ToString()] = pings[i];
      }
    }
  }

  [EventType("log", "expect", DefaultContexts = new[] { Ctx.App, Ctx.Device, Ctx.User })]
  public class LogExpectEvent : AnalyticsEvent {
    public readonly string expected_type;
    public string expected_action;

    // Copies the type and action names from an EventType, and a null type throws
    // ArgumentNullException. Only derived classes or this assembly can create it.
    protected internal LogExpectEvent(EventType type) {
      if (type == null) throw new ArgumentNullException("type");
      expected_type = type.type;
      expected_action = type.action;
    }
  }

  [EventType("log", "start recovery", DefaultContexts = new[] { Ctx.App, Ctx.Device, Ctx.User })]
  public class LogStartRecoveryEvent : AnalyticsEvent {
    public readonly string reason;
    public readonly string[] scope;
    public string network_type;

    public LogStartRecoveryEvent(string reason, string[] scope) {
      Check.NotEmpty(reason, "reason");
      // scope must be non-null, non-empty and free of null or empty entries. Breaking any of these
      // throws AnalyticsValidationException naming scope.
      if (scope == null || scope.Length == 0 || scope.Any(s => String.IsNullOrEmpty(s))) {
        throw new AnalyticsValidationException("scope");
      }
      this.reason = reason;
      this.scope = scope;
    }
  }

  [EventType("log", "end recovery", DefaultContexts = new[] { Ctx.App, Ctx.Device, Ctx.User })]
  public class LogEndRecoveryEvent : AnalyticsEvent {
    public readonly string[] failed_scope;
    public readonly long duration;
    public string network_type;

    public LogEndRecoveryEvent(string[] failed_scope, long duration) {
      // An empty failed_scope passes this check; only null or empty entries throw.
      if (failed_scope.Any(s => String.IsNullOrEmpty(s))) {
        throw new AnalyticsValidationException("failed_scope");
      }
      this.failed_scope = failed_scope;
      this.duration = duration;
    }
  }

  [EventType("log", "pause", DefaultContexts = new[] { Ctx.App, Ctx.Device, Ctx.User })]
  public class LogPauseEvent : AnalyticsEvent {
    public LogPauseEvent() { }
  }

  [EventType("log", "resume", DefaultContexts = new[] { Ctx.App, Ctx.Device, Ctx.User })]
  public class LogResumeEvent : AnalyticsEvent {
    public readonly long elapsed;
    public LogResumeEvent(long elapsed) {
      this.elapsed = elapsed;
    }
  }
}
