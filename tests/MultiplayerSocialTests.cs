/*
 * Tests invites, friends, private and broadcast messages, lobby room lists and recovery of a lost
 * connection, using the Connected, Room, Result and TwoInRoom helpers. ManualTimer stands in for
 * real time: each wait a client asks for stays pending until the test calls Fire with that length.
 * The tests use 15 and 20 seconds as the invitee's and the inviter's timeouts and 0 and 5 seconds
 * as recovery delays. xUnit makes a new instance for each test, so each test gets its own timer,
 * server and clients.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelteVio.Foundation.Async;
using VelteVio.Multiplayer;
using Xunit;

namespace Scopa.Tests
{
    /// <summary>Invites, friends, messages, lobby and connection recovery.</summary>
    public partial class MultiplayerTests
    {
        /// <summary>
        /// NewClient gives this timer to every MultiplayerManager, so Fire ends waits in all
        /// clients of the test.
        /// </summary>
        readonly ManualTimer timer = new ManualTimer();

        /// <summary>Records each wait; Fire ends the pending waits of that many seconds.</summary>
        class ManualTimer : IPromiseTimer
        {
            /// <summary>
            /// Every requested wait in order, including those already fired; tests assert this
            /// list.
            /// </summary>
            public readonly List<float> Asked = new List<float>();
            readonly List<(float Seconds, Action Resolve)> due = new List<(float, Action)>();

            /// <summary>
            /// The executor only stores resolve. A wait is never rejected and ends only through
            /// Fire.
            /// </summary>
            public Promise WaitFor(float seconds)
            {
                Asked.Add(seconds);
                return new Promise((resolve, reject) => due.Add((seconds, resolve)), null);
            }

            public void Fire(float seconds)
            {
                // Lengths are compared as exact floats, so Fire(15) ends only waits of exactly 15
                // seconds.
                var now = due.Where(d => d.Seconds == seconds).ToList();
                // The due waits are removed before any is resolved. A wait of the same length
                // started by a resolve callback joins due afterwards, so it stays pending until
                // the next Fire.
                due.RemoveAll(now.Contains);
                now.ForEach(d => d.Resolve());
            }
        }

        [Fact]
        public void InviteToRandomFreeSeatAccepted()
        {
            var a = Connected("a");
            var b = Connected("b");
            // In a 4-seat room the creator holds one seat, so the invite takes one of the three
            // free seats and two stay empty.
            Result(Result(a.ConnectedToMaster.Wait).CreateRoom(new CreateRoomOptions { NumberOfPlayers = 4 }));
            var sent = Result(Room(a).InvitePlayer("b"));
            var seats = Room(a).CurrentRoom<Room>().MatchOrder;
            var seat = Array.FindIndex(seats, s => s.Status == SeatStatus.InvitePending);
            Assert.Equal(Seat.Invitation("b", "a"), seats[seat]);
            Assert.Equal(2, seats.Count(s => s.Status == SeatStatus.Empty));

            // While invited, b is connected but not ConnectedToMaster.
            Assert.True(b.InviteIncoming.Now && !b.ConnectedToMaster.Now && b.Connected.Now);
            var invited = Result(b.InviteIncoming.Wait);
            var got = invited.CurrentIncomingInvite<Invite>();
            Assert.Equal((sent.Id, "a", "b", sent.RoomId), (got.Id, got.SenderId, got.ReceiverId, got.RoomId));
            Result(invited.AcceptInvite());
            // Once the invite is accepted, its two timeouts firing must not move b out of the
            // room.
            timer.Fire(15);
            timer.Fire(20);
            Assert.True(b.InRoom.Now && !b.InviteIncoming.Now);
            foreach (var c in new[] { a, b })
                Assert.Equal(new Seat(SeatStatus.PlayerSeated, "b", "B", 3), Room(c).CurrentRoom<Room>().MatchOrder[seat]);
        }

        [Fact]
        public void InviteToRoomOfVersionNotAllowedFailsAndReturns()
        {
            var b = Connected("b");
            var x = Connected("x");
            // The room is created through x's service directly. A client refuses version 1 itself,
            // as RoomOfVersionNotAllowedIsLeft shows, so b's accept throws and b is returned to
            // master.
            Result(services[x].CreateRoom(new CreateRoomOptions { NumberOfPlayers = 2, Version = 1 }));
            Result(services[x].InvitePlayer("b"));
            Assert.Throws<InvalidOperationException>(() => Result(Result(b.InviteIncoming.Wait).AcceptInvite()));
            Assert.True(b.ConnectedToMaster.Now && !b.InviteIncoming.Now && !b.InRoom.Now);
        }

        [Theory]
        [InlineData("refuse")]
        [InlineData("cancel")]
        [InlineData("incoming timeout")]
        [InlineData("outgoing timeout")]
        public void InviteEndedReturnsAndFreesTheSeat(string how)
        {
            var a = Connected("a");
            var b = Connected("b");
            Result(Result(a.ConnectedToMaster.Wait).CreateRoom(new CreateRoomOptions { NumberOfPlayers = 3 }));
            Result(Result(b.ConnectedToMaster.Wait).JoinLobby("main"));
            Result(Room(a).InvitePlayer("b", 2));
            // The creator sits in seat 0, and the invite fills seat 2 as asked.
            Assert.Equal("PEI", Room(a).CurrentRoom<Room>().MatchOrder.ToShortString());
            // One invite starts both timeouts: 15 seconds and 20 seconds.
            Assert.Equal(new[] { 15f, 20f }, timer.Asked);
            switch (how)
            {
                case "refuse": Result(b.InviteIncoming.Wait).RefuseInvite(); break;
                case "cancel": Room(a).CancelInvite("b"); break;
                case "incoming timeout": timer.Fire(15); break;
                default: timer.Fire(20); break;
            }
            // Each way of ending the invite returns b to the lobby it was in and frees the seat.
            Assert.True(b.InLobby.Now && !b.InviteIncoming.Now);
            Assert.Equal("PEE", Room(a).CurrentRoom<Room>().MatchOrder.ToShortString());
            // The old timeouts firing now change nothing, and b can be invited again.
            timer.Fire(15);
            timer.Fire(20);
            Assert.True(b.InLobby.Now);
            Assert.Equal("PEE", Room(a).CurrentRoom<Room>().MatchOrder.ToShortString());
            Result(Room(a).InvitePlayer("b"));
            Assert.True(b.InviteIncoming.Now);
        }

        [Fact]
        public void AcceptAfterTheInviteTimedOutIsRejectedAndKeepsTheRoom()
        {
            var (a, b) = TwoInRoom(2);
            var c = Connected("c");
            Result(Result(c.ConnectedToMaster.Wait).CreateRoom(new CreateRoomOptions { NumberOfPlayers = 2 }));
            // This move waits unread in b's room while b handles the invite.
            Room(a).SendMove(new MoveToSend { Type = MoveType.GameAction });
            Result(Room(c).InvitePlayer("b"));
            var invited = Result(b.InviteIncoming.Wait);
            timer.Fire(15);
            // After the 15-second timeout an accept is refused. b goes back to its room with the
            // earlier move still there to read.
            Assert.Throws<InvalidOperationException>(() => Result(invited.AcceptInvite()));
            Move move;
            Assert.True(b.InRoom.Now && Room(b).ReceiveGameAction(out move));
        }

        [Fact]
        public void InviteThatFailsFreesTheSeat()
        {
            var a = Connected("a");
            Result(Result(a.ConnectedToMaster.Wait).CreateRoom(new CreateRoomOptions { NumberOfPlayers = 2 }));
            // Inviting a user who is not connected fails, and the seat it held goes back to empty.
            Assert.Throws<InvalidOperationException>(() => Result(Room(a).InvitePlayer("offline")));
            Assert.Equal("PE", Room(a).CurrentRoom<Room>().MatchOrder.ToShortString());
        }

        [Theory]
        [InlineData("restart")]
        [InlineData("disconnect")]
        [InlineData("kicked")]
        public void RoomLeftWhileInvitedIsNotReturnedTo(string how)
        {
            var (a, b) = TwoInRoom(2);
            var c = Connected("c");
            Result(Result(c.ConnectedToMaster.Wait).CreateRoom(new CreateRoomOptions { NumberOfPlayers = 2 }));
            Result(Room(c).InvitePlayer("b"));
            // Only a kick leaves b connected. It keeps the incoming invite until the 15-second
            // timeout, then goes to master, not to the room it lost.
            if (how == "kicked")
                services[a].KickPlayer("b", KickedReason.Alone);
            else
                Result(how == "restart" ? b.Restart() : Result(b.InviteIncoming.Wait).Disconnect());
            Assert.Equal(how == "kicked", b.InviteIncoming.Now);
            timer.Fire(15);
            Assert.True(b.ConnectedToMaster.Now == (how == "kicked") && !b.InRoom.Now && !b.InviteIncoming.Now);
            // A disconnect keeps b's seat in a's room; a restart or a kick frees it.
            Assert.Equal(how == "disconnect" ? "PP" : "PE", Room(a).CurrentRoom<Room>().MatchOrder.ToShortString());
        }

        [Fact]
        public void FriendsMessagesRoomListAndStolenConnection()
        {
            var a = Connected("a");
            var b = Connected("b");
            var seen = new List<string>();
            a.Events.FriendOnlineStatusChanged += (s, e) => seen.Add(e.Friend + " " + e.Status);
            // c is not connected yet, so adding it reports "c Offline" and its later connect
            // reports "c Online".
            var me = Result(a.Connected.Wait);
            me.AddFriends(new[] { "b", "c" });
            var c = Connected("c");
            // After removal, b's disconnect raises no event, and b's status is still reported as
            // Online.
            me.RemoveFriends(new[] { "b" });
            Result(Result(b.Connected.Wait).Disconnect());
            Assert.Equal((ChatStatusCode.Online, ChatStatusCode.Online), (me.FriendOnlineStatus("b"), me.FriendOnlineStatus("c")));
            Assert.Equal(ChatStatusCode.Offline, me.FriendOnlineStatus("x"));

            c.Events.PrivateNotificationReceived += (s, e) => seen.Add(e.Sender + ": " + e.Message);
            c.Events.BroadcastReceived += (s, e) => seen.Add(e.Sender + " sent " + e.Message.Length);
            // This handler never appears in seen, so a sender does not receive its own broadcast.
            a.Events.BroadcastReceived += (s, e) => seen.Add("own broadcast");
            c.Events.RoomListUpdated += (s, e) => seen.Add("rooms " + e.Value);
            c.Events.ConnectionStolen += (s, e) => seen.Add("stolen");
            me.SendPrivateNotification("c", "hi");
            me.SendBroadcast(new byte[] { 1, 2 });
            Result(Result(a.ConnectedToMaster.Wait).CreateRoom(new CreateRoomOptions { NumberOfPlayers = 2 }));
            // A second client logging in as c takes over the connection: a sees c go offline and
            // back online, and the old client gets ConnectionStolen between the two.
            Connected("c");
            Assert.Equal(new[] { "b Online", "c Offline", "c Online", "a: hi", "a sent 2", "rooms 1", "c Offline", "stolen", "c Online" }, seen);
        }

        [Fact]
        public void LobbyListsVisibleRoomsOfAllowedVersion()
        {
            var a = Connected("a");
            var c = Connected("c");
            var x = Connected("x");
            Result(Result(a.ConnectedToMaster.Wait).CreateRoom(new CreateRoomOptions { NumberOfPlayers = 2 }));
            // x's room is visible but has version 1, so the lobby never lists it. a's room starts
            // hidden.
            Result(services[x].CreateRoom(new CreateRoomOptions { NumberOfPlayers = 2, Version = 1, Visible = true }));
            var lobby = Result(Result(c.ConnectedToMaster.Wait).JoinLobby("main"));
            Assert.True(c.InLobby.Now && c.ConnectedToMaster.Now);
            Assert.Empty(lobby.VisibleRooms<Room>());

            var changes = new List<bool>();
            a.Events.VisibilityChanged += (s, e) => changes.Add(e.NewValue);
            // Making the room public raises VisibilityChanged once. The lobby object got earlier
            // now lists the room without joining again.
            Room(a).MakeRoomPublic();
            Assert.Equal(new[] { true }, changes);
            Assert.Equal(new[] { Room(a).CurrentRoom<Room>().Id }, lobby.VisibleRooms<Room>().Select(r => r.Id));
        }

        [Fact]
        public void LostConnectionRecoveredAfterTheDelays()
        {
            var (a, b) = TwoInRoom(2);
            RecoverStartEventArgs started = null;
            RecoverEndEventArgs ended = null;
            b.Events.ConnectionRecoveryStarted += (s, e) => started = e;
            b.Events.ConnectionRecoveryEnded += (s, e) => ended = e;
            Room(a).SendMove(new MoveToSend { Type = MoveType.GameAction });
            // One failed reconnect: the try after the 0-second wait fails and the try after the
            // 5-second wait succeeds. The started event already says the room, not a lobby, will
            // be rejoined.
            server.LoseConnection(services[b], failedReconnects: 1);
            Assert.True(b.Disconnected.Now && started.WillReconnect && started.WillRejoinRoom && !started.WillRejoinLobby);
            Room(a).SendMove(new MoveToSend { Type = MoveType.GameAction });

            timer.Fire(0);
            Assert.True(b.Disconnected.Now && ended == null);
            timer.Fire(5);
            Assert.Equal(new[] { 0f, 5f }, timer.Asked);
            Assert.True(b.InRoom.Now && ended.DidReconnect && ended.DidRejoinRoom && !ended.DidRejoinLobby);
            Assert.Equal(new EventArgs[] { started, ended }, server.Recoveries);
            Move move;
            // After recovery, moves sent both before and during the outage are delivered in id
            // order.
            Assert.True(Room(b).ReceiveGameAction(out move) && move.Id == 0);
            Assert.True(Room(b).ReceiveGameAction(out move) && move.Id == 1);
            Assert.False(Room(b).ReceiveGameAction(out move));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void RecoveryAbortedOrFailedStaysDisconnected(bool abort)
        {
            var a = Connected("a");
            Result(Result(a.ConnectedToMaster.Wait).JoinLobby("main"));
            RecoverEndEventArgs ended = null;
            // The lobby client's recovery would rejoin a lobby, so this handler aborts it when
            // abort is set. An aborted recovery asks for no wait and raises no end event.
            a.Events.ConnectionRecoveryStarted += (s, e) => e.AbortRecover = abort && e.WillRejoinLobby;
            a.Events.ConnectionRecoveryEnded += (s, e) => ended = e;
            // Three failures use every try: waits of 0, 5 and 5 seconds, then an end event that
            // reports nothing recovered.
            server.LoseConnection(services[a], failedReconnects: 3);
            timer.Fire(0);
            timer.Fire(5);
            timer.Fire(5);
            Assert.True(a.Disconnected.Now);
            Assert.Equal(abort ? new float[0] : new[] { 0f, 5f, 5f }, timer.Asked);
            Assert.Equal(abort ? 0 : 2, server.Recoveries.Count);
            Assert.Equal(abort, ended == null);
            Assert.False(!abort && (ended.DidReconnect || ended.DidRejoinLobby || ended.DidRejoinRoom));
        }
    }
}
