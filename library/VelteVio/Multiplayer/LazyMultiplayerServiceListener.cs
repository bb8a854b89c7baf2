/*
 * Wraps a listener obtained from a factory and implements the same listener interface by
 * forwarding every callback, and the ReadyState read, to the base class's Value. No member adds
 * checks, filtering, reordering or error handling. Arguments therefore reach the wrapped listener
 * exactly as passed. Any exception from obtaining Value or from the wrapped call propagates
 * straight back to the caller. The real listener comes only from the factory given to the
 * constructor, through the base class.
 */
using System;
using VelteVio.Foundation.Async;

using VelteVio.Multiplayer.Backend;

namespace VelteVio.Multiplayer
{
    public class LazyMultiplayerServiceListener : VelteVio.Foundation.Lazy<IMultiplayerServiceListener>, IMultiplayerServiceListener
    {
        /// <summary>
        /// The factory is handed to the base class, and this constructor does nothing else with it.
        /// </summary>
        public LazyMultiplayerServiceListener(Func<IMultiplayerServiceListener> factory) : base(factory)
        {
        }

        public void OnMoveReceived(Move move)
        {
            // Every member reads Value on each call, and this class keeps no listener reference of
            // its own.
            Value.OnMoveReceived(move);
        }

        public void OnInviteReceived(Invite invite)
        {
            Value.OnInviteReceived(invite);
        }

        public void OnInviteCanceled(string inviteId)
        {
            Value.OnInviteCanceled(inviteId);
        }

        public void OnInviteAccepted(string inviteId)
        {
            Value.OnInviteAccepted(inviteId);
        }

        public void OnInviteRefused(string inviteId)
        {
            Value.OnInviteRefused(inviteId);
        }

        public void OnConnectionStolen()
        {
            Value.OnConnectionStolen();
        }

        public void OnNotificationMessageReceived(string sender, string message)
        {
            Value.OnNotificationMessageReceived(sender, message);
        }

        public void OnBroadcastReceived(string sender, byte[] message)
        {
            // The byte array reference is forwarded, not copied, so the caller and the wrapped
            // listener share one buffer.
            Value.OnBroadcastReceived(sender, message);
        }
        
		public void OnUserJoined(User user)
		{
			// User callbacks hand over the caller's User reference itself.
			Value.OnUserJoined(user);
		}
        
		public void OnUserLeft(User user)
		{
			Value.OnUserLeft(user);
		}
        
		public void OnUserPaused(User user)
		{
			Value.OnUserPaused(user);
		}
        
		public void OnUserResumed(User user)
		{
			Value.OnUserResumed(user);
		}
        
		public void OnKicked(KickedReason reason)
		{
			Value.OnKicked(reason);
		}

        public void OnFriendStatusChanged(string friend, ChatStatusCode status)
        {
            Value.OnFriendStatusChanged(friend, status);
        }
        
        public void OnRoomListUpdated(int newCount)
        {
            // The count is passed through as given; nothing here checks its range.
            Value.OnRoomListUpdated(newCount);
        }
        
		public void OnLostConnection()
		{
			Value.OnLostConnection();
		}

        #region IMultiplayerServiceListener implementation
        public void OnMatchStarted(int matchId, MatchInitializer matchInitializer)
        {
            // matchInitializer is not checked here, so a null passed in reaches the wrapped
            // listener as null.
            Value.OnMatchStarted(matchId, matchInitializer);
        }

        public void OnMatchOver(int matchId)
        {
            Value.OnMatchOver(matchId);
        }

        public void OnRematch(int matchId)
        {
            Value.OnRematch(matchId);
        }

        public void OnRoomPropertiesChanged(RoomProperties properties)
        {
            Value.OnRoomPropertiesChanged(properties);
        }

        public void OnUserNameChanged(string userId, string name)
        {
            // These per-user callbacks identify the user by an id string rather than by a User
            // object.
            Value.OnUserNameChanged(userId, name);
        }
        public void OnUserLevelChanged(string userId, int level)
        {
            Value.OnUserLevelChanged(userId, level);
        }
        public void OnUserReadyToStartChanged(string userId, int flags)
        {
            // flags passes through as a raw int, and nothing here interprets its bits.
            Value.OnUserReadyToStartChanged(userId, flags);
        }   
        public void OnUserRestartForMatchIdChanged(string userId, int match)
        {
            Value.OnUserRestartForMatchIdChanged(userId, match);
        }    
        public void OnUserSelfPauseChanged(string userId, bool paused)
        {
            Value.OnUserSelfPauseChanged(userId, paused);
        }
        public void OnUserSkillChanged(string userId, int skill)
        {
            Value.OnUserSkillChanged(userId, skill);
        }

        public Promise ReadyState
        {
            get
            {
                // No promise is cached here; each read returns whatever the wrapped listener
                // exposes at that moment.
                return Value.ReadyState;
            }
        }
        #endregion
    }
}
