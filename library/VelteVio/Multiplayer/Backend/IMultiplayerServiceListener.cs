/*
 * Declares callbacks for multiplayer events: incoming moves, the invite lifecycle, private
 * notifications and raw byte broadcasts, friend status, and room list counts. They also cover lost
 * or stolen connections, users joining, leaving, pausing, resuming or being kicked, match start,
 * end and rematch. Per-user property changes are keyed by user id.
 */
using VelteVio.Foundation.Async;

namespace VelteVio.Multiplayer.Backend
{
	public interface IMultiplayerServiceListener
	{
		void OnMoveReceived(Move move);
		void OnInviteReceived (Invite invite);
		void OnInviteCanceled (string inviteId);
		void OnInviteAccepted (string inviteId);
		void OnInviteRefused (string inviteId);
		void OnConnectionStolen ();
        void OnNotificationMessageReceived(string sender, string message);
        void OnBroadcastReceived(string sender, byte[] message);
		void OnFriendStatusChanged(string friend, ChatStatusCode status);
		void OnRoomListUpdated (int newCount);

		void OnLostConnection();

		void OnUserJoined(User user);
		void OnUserLeft(User user);

		void OnUserPaused(User user);
		void OnUserResumed(User user);

		void OnKicked(KickedReason reason);

		void OnMatchStarted(int matchId, MatchInitializer matchInitializer);
		void OnMatchOver(int matchId);
		void OnRematch(int matchId);

		void OnRoomPropertiesChanged(RoomProperties properties);

	    void OnUserNameChanged(string userId, string name);
	    void OnUserLevelChanged(string userId, int level);
	    void OnUserReadyToStartChanged(string userId, int flags);
	    void OnUserRestartForMatchIdChanged(string userId, int match);
	    void OnUserSelfPauseChanged(string userId, bool paused);
        void OnUserSkillChanged(string userId, int skill);

		Promise ReadyState { get; }

	}
}
