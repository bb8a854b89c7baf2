/*
 * Supplies fixed values for each multiplayer setting: invite timeouts of 15 and 20, a room-version
 * window of exactly 0, skill values of 1, and recovery delays of 0 and then 5. Every getter
 * returns a constant, so nothing here changes at runtime. It also builds bot users with a
 * "server-" GUID id and a fixed guest name.
 */
using System;

using VelteVio.Multiplayer;

namespace VelteVio.Multiplayer
{
    class MultiplayerManagerConfig : IMultiplayerConfig
    {
        public MultiplayerManagerConfig()
        {
        }

        #region IMultiplayerConfig implementation

        public float IncomingInviteTimeout
        {
            get
            {
                return 15f;
            }
        }

        public float OutgoingInviteTimeout
        {
            get
            {
                return 20f;
            }
        }

        public int MinRoomVersionAllowed
        {
            get
            {
                return 0;
            }
        }

        public int MaxRoomVersionAllowed
        {
            get
            {
                // With min and max both 0, IsRoomVersionAllowed accepts version 0 and rejects any
                // other, such as 1 or -1.
                return 0;
            }
        }

        public int MinimumSkillAllowed
        {
            get
            {
                return 1;
            }
        }

        public int BotSkill
        {
            get
            {
                return 1;
            }
        }

        public float FirstRecoverConnectionDelay
        {
            get
            {
                return 0;
            }
        }

        public float OtherRecoverConnectionDelay
        {
            get
            {
                return 5f;
            }
        }
        #endregion

        public User NewBot(int level)
        {
            // Unlike DefaultBotFactory.Create, every bot made here shares the same display name,
            // and its id still satisfies DefaultBotFactory.IsBot.
            return new User(
                string.Format("server-{0}", Guid.NewGuid()),
                "$GUEST$",
                level, false);
        }
    }
}
