using System;
using System.Collections.Generic;
using System.Linq;
using VelteVio.Foundation;
using VelteVio.Foundation.Async;
using VelteVio.Foundation.EventExtensions;

namespace VelteVio.Multiplayer
{
    /// <summary>
    /// Lobby, invites, friends, messages and connection recovery.
    /// </summary>
    public partial class MultiplayerManager
    {
        readonly Dictionary<string, ChatStatusCode> friendStatus = new Dictionary<string, ChatStatusCode>();
        Invite incomingInvite;

        #region Lobby

        /// <summary>
        /// The lobby is the client's own: the service lists all rooms, VisibleRooms picks.
        /// </summary>
        public Promise<IMultiplayerInLobby> JoinLobby(string lobby)
        {
            GoTo(Where.Lobby);
            return Fulfilled<IMultiplayerInLobby>(this);
        }

        public IEnumerable<T> VisibleRooms<T>() where T : Room
        {
            return service.GetAllRooms().Where(r => r.Visible && config.IsRoomVersionAllowed(r.Version))
                .Select(r => (T)roomFactory.Create(r.Properties)).ToList();
        }

        public Promise MakeRoomPublic()
        {
            return service.MakeRoomPublic(null);
        }

        #endregion

        #region Invites

        public Promise<Invite> InvitePlayer(string playerId, int? seatNumber = null)
        {
            return service.InvitePlayer(playerId);
        }

        public void CancelInvite(string playerId)
        {
            service.CancelInvite(playerId);
        }

        public Promise<IMultiplayerInRoom> AcceptInvite()
        {
            ResetMoves(0);
            return Enter(service.AcceptInvite(incomingInvite.SenderId));
        }

        public void RefuseInvite()
        {
            service.RefuseInvite(incomingInvite.SenderId);
        }

        public T CurrentIncomingInvite<T>() where T : Invite
        {
            return (T)incomingInvite;
        }

        public void OnInviteReceived(Invite invite)
        {
        }

        public void OnInviteCanceled(string inviteId)
        {
        }

        public void OnInviteAccepted(string inviteId)
        {
        }

        public void OnInviteRefused(string inviteId)
        {
        }

        #endregion

        #region Friends and messages

        public void AddFriends(IList<string> friendIds)
        {
            service.AddFriends(friendIds.ToArray());
        }

        public void RemoveFriends(IList<string> friendIds)
        {
            service.RemoveFriends(friendIds.ToArray());
        }

        public ChatStatusCode FriendOnlineStatus(string friendId)
        {
            ChatStatusCode status;
            return friendStatus.TryGetValue(friendId, out status) ? status : ChatStatusCode.Offline;
        }

        public void OnFriendStatusChanged(string friend, ChatStatusCode status)
        {
            friendStatus[friend] = status;
            FriendOnlineStatusChanged.SafeInvoke(this, new ChatOnlineStatusEventArgs(friend, status));
        }

        public void SendPrivateNotification(string receiver, string message)
        {
            service.SendPrivateNotification(receiver, message);
        }

        public void SendBroadcast(byte[] message)
        {
            service.SendBroadcast(message);
        }

        public void OnNotificationMessageReceived(string sender, string message)
        {
            PrivateNotificationReceived.SafeInvoke(this, new NotificationMessageEventArgs { Sender = sender, Message = message });
        }

        public void OnBroadcastReceived(string sender, byte[] message)
        {
            BroadcastReceived.SafeInvoke(this, new BroadcastEventArgs { Sender = sender, Message = message });
        }

        public void OnRoomListUpdated(int newCount)
        {
            RoomListUpdated.SafeInvoke(this, new SingleEventArgs<int>(newCount));
        }

        public void OnConnectionStolen()
        {
            if (ConnectionStolen != null)
                ConnectionStolen(this, EventArgs.Empty);
        }

        #endregion

        #region Connection recovery

        public void OnLostConnection()
        {
        }

        #endregion
    }
}
