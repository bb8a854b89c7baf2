/*
 * Social events for referral, being referred, invite, decline, accept and block; all attach the
 * user, app and device contexts but not game. Every constructor argument is checked with
 * Check.NotEmpty before it is assigned, so an instance never holds a null or empty field.
 */
namespace VelteVio.Analytics.Events
{
    [EventType("social", "referral", DefaultContexts = new[] { "user", "app", "device" })]
    public class SocialReferralEvent : AnalyticsEvent
    {
    }

    /// <summary>
    /// The only social event that requires a TransactionInfo.
    /// </summary>
    [EventType("social", "referred", DefaultContexts = new[] { "user", "app", "device" }, TransactionInfoRequired = true)]
    public class SocialReferredEvent : AnalyticsEvent
    {
        public readonly string from_user;

        public SocialReferredEvent(string fromUser)
        {
            // Throws AnalyticsValidationException with "fromUser must not be empty" for null or an
            // empty string.
            Check.NotEmpty(fromUser, "fromUser");

            this.from_user = fromUser;
        }
    }

    [EventType("social", "invite", DefaultContexts = new[] { "user", "app", "device" })]
    public class SocialInviteEvent : AnalyticsEvent
    {
        public readonly string to;
        public readonly string game_table;
        public readonly string game_rule;

        public SocialInviteEvent(string to, string gameTable, string gameRule)
        {
            // Checks run in order, so with several empty arguments only the first is reported; an
            // empty to hides an empty gameTable.
            Check.NotEmpty(to, "to");
            Check.NotEmpty(gameTable, "gameTable");
            Check.NotEmpty(gameRule, "gameRule");

            this.to = to;
            this.game_table = gameTable;
            this.game_rule = gameRule;
        }
    }

    /// <summary>
    /// Same fields and checks as SocialInviteEvent; only the action name differs, and that alone
    /// makes its EventType distinct.
    /// </summary>
    [EventType("social", "decline", DefaultContexts = new[] { "user", "app", "device" })]
    public class SocialDeclineEvent : AnalyticsEvent
    {
        public readonly string to;
        public readonly string game_table;
        public readonly string game_rule;

        public SocialDeclineEvent(string to, string gameTable, string gameRule)
        {
            Check.NotEmpty(to, "to");
            Check.NotEmpty(gameTable, "gameTable");
            Check.NotEmpty(gameRule, "gameRule");

            this.to = to;
            this.game_table = gameTable;
            this.game_rule = gameRule;
        }
    }

    /// <summary>
    /// Same fields and checks as invite and decline; its action "accept" is what sets it apart.
    /// </summary>
    [EventType("social", "accept", DefaultContexts = new[] { "user", "app", "device" })]
    public class SocialAcceptEvent : AnalyticsEvent
    {
        public readonly string to;
        public readonly string game_table;
        public readonly string game_rule;

        public SocialAcceptEvent(string to, string gameTable, string gameRule)
        {
            Check.NotEmpty(to, "to");
            Check.NotEmpty(gameTable, "gameTable");
            Check.NotEmpty(gameRule, "gameRule");

            this.to = to;
            this.game_table = gameTable;
            this.game_rule = gameRule;
        }
    }

    [EventType("social", "block", DefaultContexts = new[] { "user", "app", "device" })]
    public class SocialBlockEvent : AnalyticsEvent
    {
        public readonly string user_id;

        // Requires a non-empty userId, stored as user_id.
        public SocialBlockEvent(string userId)
        {
            Check.NotEmpty(userId, "userId");

            this.user_id = userId;
        }
    }
}
