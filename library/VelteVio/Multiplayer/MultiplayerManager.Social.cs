/*
 * Handles the lobby, room invites in both directions, friend status, messages and recovery after a
 * lost connection. The single incoming invite lives in incomingInvite and is taken or replaced
 * only through Interlocked operations, so whichever of accept, refuse, cancel or timeout comes
 * first acts on it and the others find nothing. Outgoing invites sit in a locked list, and each
 * reply, cancel or timeout removes its invite from it before acting. beforeInvite records the
 * state to return to once an incoming invite is gone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VelteVio.Foundation;
using VelteVio.Foundation.Async;
using VelteVio.Foundation.EventExtensions;
using VelteVio.Multiplayer.Backend;

namespace VelteVio.Multiplayer
{
    /// <summary>
    /// Lobby, invites, friends, messages and connection recovery.
    /// </summary>
    public partial class MultiplayerManager
    {
        /// <summary>
        /// Last status reported for each friend; a friend never reported reads as Offline.
        /// </summary>
        readonly Dictionary<string, ChatStatusCode> friendStatus = new Dictionary<string, ChatStatusCode>();
        readonly List<Invite> outgoingInvites = new List<Invite>();
        Invite incomingInvite;
        /// <summary>
        /// The state the client was in when the waiting incoming invite arrived, or Master after a
        /// kick during it.
        /// </summary>
        Where beforeInvite;

        /// <summary>
        /// Tries to reconnect after a lost connection.
        /// </summary>
        const int RecoverAttempts = 3;

        #region Lobby

        /// <summary>
        /// The lobby is the client's own: the service lists all rooms, VisibleRooms picks.
        /// </summary>
        public Promise<IMultiplayerInLobby> JoinLobby(string lobby)
        {
            // The lobby name is not used and the server is not contacted; only the state changes.
            GoTo(Where.Lobby);
            return Fulfilled<IMultiplayerInLobby>(this);
        }

        public IEnumerable<T> VisibleRooms<T>() where T : Room
        {
            // The list is built at once, so it is a snapshot; rooms of a version that is not
            // allowed are hidden like invisible ones.
            return service.GetAllRooms().Where(r => r.Visible && config.IsRoomVersionAllowed(r.Version))
                .Select(r => (T)roomFactory.Create(r.Properties)).ToList();
        }

        public Promise MakeRoomPublic()
        {
            return service.MakeRoomPublic(null);
        }

        #endregion

        #region Invites

        /// <summary>
        /// Marks the seat (a free one picked at random when none is given) as invited, and frees
        /// it again when the invite fails; an invite left unanswered for the config's
        /// OutgoingInviteTimeout is canceled.
        /// </summary>
        public Promise<Invite> InvitePlayer(string playerId, int? seatNumber = null)
        {
            // Starting from a fulfilled promise lets a failure in the first step, such as having
            // no current room, fail the returned promise instead of throwing at the caller.
            return Promise.Fulfilled().Then(() =>
            {
                var seats = currentRoom.MatchOrder;
                // The seat is claimed before the invite is sent, so it already shows as invited
                // for this player.
                var seat = seatNumber ?? Rng.Random(Enumerable.Range(0, seats.Length).Where(i => seats[i].Status == SeatStatus.Empty));
                return service.SetSeat(seat, Seat.Invitation(playerId, LocalUser.Id), null);
            }).Then(() =>
            {
                var inviting = service.InvitePlayer(playerId);
                // The catch only frees the seat; the failing promise itself is returned, so the
                // caller still sees the error.
                inviting.Catch(e => FreeInvitedSeat(playerId));
                return inviting;
            }).Then(invite =>
            {
                lock (outgoingInvites)
                    outgoingInvites.Add(invite);
                timer.WaitFor(config.OutgoingInviteTimeout).Then(() =>
                {
                    // Only an invite still in the list times out; one already accepted, refused or
                    // canceled was taken out and is left alone.
                    if (TakeOutgoing(i => i == invite) != null)
                        CancelInvite(playerId);
                });
                return invite;
            });
        }

        /// <summary>
        /// Also frees the seat kept for the player.
        /// </summary>
        public void CancelInvite(string playerId)
        {
            // Removes the first outgoing invite to that player, if any; after a timeout that
            // invite is already gone, and this finds either no invite or another one to the same
            // player.
            TakeOutgoing(i => i.ReceiverId == playerId);
            service.CancelInvite(playerId);
            FreeInvitedSeat(playerId);
        }

        Invite TakeOutgoing(Func<Invite, bool> match)
        {
            lock (outgoingInvites)
            {
                var invite = outgoingInvites.FirstOrDefault(match);
                // When nothing matched, invite is null and Remove changes nothing.
                outgoingInvites.Remove(invite);
                return invite;
            }
        }

        void FreeInvitedSeat(string playerId)
        {
            // Only a seat still pending for that player is emptied, so a seat the player has
            // already taken stays; the seat request is not awaited.
            var seat = currentRoom == null ? -1 : Array.FindIndex(currentRoom.MatchOrder, s => s.Status == SeatStatus.InvitePending && s.UserId == playerId);
            if (seat >= 0)
                service.SetSeat(seat, Seat.Empty(), null);
        }

        /// <summary>
        /// When the room cannot be entered, the client goes back to where it was.
        /// </summary>
        public Promise<IMultiplayerInRoom> AcceptInvite()
        {
            // Taking the invite out first means a timeout, refusal or cancel that comes later
            // finds nothing to act on.
            var invite = Interlocked.Exchange(ref incomingInvite, null);
            if (invite == null)
                return Promise.Fulfilled().Then<IMultiplayerInRoom>(() => { throw new InvalidOperationException("No invite to accept"); });
            ResetMoves(0);
            var entering = Enter(service.AcceptInvite(invite.SenderId));
            // The return to the earlier state runs alongside the returned promise, which still
            // fails for the caller.
            entering.Catch(e => GoTo(beforeInvite));
            return entering;
        }

        /// <summary>
        /// Goes back to where the client was when the invite came.
        /// </summary>
        public void RefuseInvite()
        {
            var invite = Interlocked.Exchange(ref incomingInvite, null);
            if (invite == null)
                return;
            // The timeout also calls this; with no invite waiting it does nothing.
            service.RefuseInvite(invite.SenderId);
            GoTo(beforeInvite);
        }

        public T CurrentIncomingInvite<T>() where T : Invite
        {
            return (T)incomingInvite;
        }

        /// <summary>
        /// Enters InviteIncoming; an invite left unanswered for the config's IncomingInviteTimeout
        /// is refused, and one coming while another waits is refused at once.
        /// </summary>
        public void OnInviteReceived(Invite invite)
        {
            // Stores the invite only when none is waiting; a second invite is refused, and the
            // state and timer stay as they were.
            if (Interlocked.CompareExchange(ref incomingInvite, invite, null) != null)
            {
                service.RefuseInvite(invite.SenderId);
                return;
            }
            // Recorded before the switch, so it holds where the client really was.
            beforeInvite = where;
            GoTo(Where.Invited);
            timer.WaitFor(config.IncomingInviteTimeout).Then(() =>
            {
                // Compares references, so a later invite that took this one's place is not refused
                // by the older timer.
                if (incomingInvite == invite)
                    RefuseInvite();
            });
        }

        public void OnInviteCanceled(string inviteId)
        {
            var invite = incomingInvite;
            // The compare-and-swap clears the invite only if it is still the one named; if accept
            // or refuse took it first, the state is left alone.
            if (invite != null && invite.Id == inviteId && Interlocked.CompareExchange(ref incomingInvite, null, invite) == invite)
                GoTo(beforeInvite);
        }

        /// <summary>
        /// The server seats the player in the invited seat.
        /// </summary>
        public void OnInviteAccepted(string inviteId)
        {
            // Taking it out stops its timeout from canceling it; the seat is left for the server.
            TakeOutgoing(i => i.Id == inviteId);
        }

        public void OnInviteRefused(string inviteId)
        {
            var invite = TakeOutgoing(i => i.Id == inviteId);
            // Only an invite still tracked frees its seat.
            if (invite != null)
                FreeInvitedSeat(invite.ReceiverId);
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
            // The status is stored before the event, so a handler calling FriendOnlineStatus sees
            // the new value.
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

        /// <summary>
        /// Unless a ConnectionRecoveryStarted handler aborts it, waits FirstRecoverConnectionDelay,
        /// reconnects (waiting OtherRecoverConnectionDelay before each new try), rejoins the lobby
        /// or the room (from the first game action not yet read) and raises
        /// ConnectionRecoveryEnded with what succeeded.
        /// </summary>
        public void OnLostConnection()
        {
            // While an invite waits, the state to recover is the one before it.
            var was = where == Where.Invited ? beforeInvite : where;
            if (was == Where.Disconnected)
                return;
            int lastMoveId;
            // The oldest unread action if there is one, else the next expected id, so the game
            // rereads nothing it has read and misses nothing it has not. Example: a queue holding
            // 12 and 13 gives 12; an empty queue with the counter at 14 gives 14.
            lock (gameActions)
                lastMoveId = gameActions.Count > 0 ? gameActions.Peek().Id : nextGameActionId;
            // Handlers of ConnectionRecoveryStarted may change these flags or set AbortRecover,
            // and the rejoin below reads the flags after the handlers have run.
            var start = new RecoverStartEventArgs { WillReconnect = true, WillRejoinLobby = was == Where.Lobby, WillRejoinRoom = was == Where.Room };
            // The invite and room are dropped before the event, so handlers see the disconnected
            // state.
            incomingInvite = null;
            currentRoom = null;
            GoTo(Where.Disconnected);
            ConnectionRecoveryStarted.SafeInvoke(this, start);
            if (start.AbortRecover)
                return;
            // Services that implement the recover interface are told when recovery begins and
            // ends; other services are not.
            var recover = service as IMultiplayerServiceRecover;
            if (recover != null)
                recover.RecoverBegin(start);
            var end = new RecoverEndEventArgs();
            // Each step runs only if the one before it succeeded, and the chain waits
            // OtherRecoverConnectionDelay between tries of Connect.
            timer.WaitFor(config.FirstRecoverConnectionDelay)
                .Then(() => Promise.Retry(() => Connect(LocalUser), RecoverAttempts, (n, e) => timer.WaitFor(config.OtherRecoverConnectionDelay)))
                .Then(() =>
                {
                    end.DidReconnect = true;
                    // The lobby wins when both flags are set; with neither set, recovery only
                    // reconnects.
                    return start.WillRejoinLobby ? JoinLobby(null) : start.WillRejoinRoom ? RejoinRoom(lastMoveId) : Promise.Fulfilled();
                })
                .Then(() =>
                {
                    // Reached only when the rejoin succeeded, so after a failed rejoin these stay
                    // as they were.
                    end.DidRejoinLobby = start.WillRejoinLobby;
                    end.DidRejoinRoom = start.WillRejoinRoom;
                })
                .Catch(e => { })
                .Then(() =>
                {
                    // The empty catch above turns any failure into success, so this step always
                    // runs and reports what was done. Example: if the reconnect works but the
                    // rejoin fails, DidReconnect is true and both rejoin flags are false.
                    if (recover != null)
                        recover.RecoverEnd(end);
                    ConnectionRecoveryEnded.SafeInvoke(this, end);
                });
        }

        #endregion
    }
}
