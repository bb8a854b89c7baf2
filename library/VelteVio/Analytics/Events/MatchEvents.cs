/*
 * Gameplay events for match start, end, continue, rematch, table prize, leaving and matchmaking,
 * each attaching the user, game, app and device contexts. Start, end and table prize set
 * TransactionInfoRequired, so AnalyticsManager rejects them without a non-null TransactionInfo.
 */
using System;

namespace VelteVio.Analytics.Events
{
    [EventType("gameplay", "start match", DefaultContexts = new[] { "user", "game", "app", "device" }, TransactionInfoRequired = true)]
    public class MatchStartEvent : AnalyticsEvent
    {
    }

    [EventType("gameplay", "end match", DefaultContexts = new[] { "user", "game", "app", "device" }, TransactionInfoRequired = true)]
    public class MatchEndEvent : AnalyticsEvent
    {
        // Only these three values pass Check.Enum; a cast such as (Outcome)5 throws
        // AnalyticsValidationException.
        public enum Outcome
        {
            draw,
            won,
            lost
        }

        public readonly string outcome;

        public MatchEndEvent(Outcome outcome)
        {
            Check.Enum(outcome, "outcome");
            // Stored as the lowercased name, e.g. Outcome.won becomes "won".
            this.outcome = outcome.ToString().ToLowerInvariant();
        }
    }

    [EventType("gameplay", "continue match", DefaultContexts = new[] { "user", "game", "app", "device" })]
    public class MatchContinueEvent : AnalyticsEvent
    {
    }

    [EventType("gameplay", "rematch", DefaultContexts = new[] { "user", "game", "app", "device" })]
    public class MatchRematchEvent : AnalyticsEvent
    {
    }

    [EventType("gameplay", "table prize", DefaultContexts = new[] { "user", "game", "app", "device" }, TransactionInfoRequired = true)]
    public class MatchTablePrizeEvent : AnalyticsEvent
    {
    }

    [EventType("gameplay", "left match", DefaultContexts = new[] { "user", "game", "app", "device" })]
    public class MatchLeftEvent : AnalyticsEvent
    {
    }

    [EventType("gameplay", "matchmaking", DefaultContexts = new[] { "user", "game", "app", "device" })]
    public class MatchmakingEvent : AnalyticsEvent
    {
        public enum Status
        {
            succeeded,
            failed
        }

        // Not validated, so any long value, including negatives, is kept.
        public readonly long waiting_time;
        public readonly string status;

        // The status is checked before any field is set and stored lowercased, e.g. Status.failed
        // becomes "failed".
        public MatchmakingEvent(long waitingTime, Status status)
        {
            Check.Enum(status, "status");
            this.waiting_time = waitingTime;
            this.status = status.ToString().ToLowerInvariant();
        }
    }
}
