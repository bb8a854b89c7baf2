/*
 * Tests the multiplayer client against the in-memory MultiplayerServer: connecting, creating and
 * joining rooms, moves, matches and turns, kicks, rejoining, and the value rules of Seat and
 * KickedReason. Each client is a MultiplayerManager over its own service from the shared server,
 * and all clients use the shared ManualTimer. Each client state (Disconnected, Connected,
 * ConnectedToMaster, InRoom, InLobby, InviteIncoming) has Now and Wait, and Result reads a promise
 * at once, so every call made here must settle before it returns, unless it waits on the timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Scopa.Stubs;
using VelteVio.Foundation.Async;
using VelteVio.Multiplayer;
using VelteVio.Multiplayer.Backend;
using Xunit;

namespace Scopa.Tests
{
    public partial class MultiplayerTests
    {
        readonly MultiplayerServer server = new MultiplayerServer();
        /// <summary>
        /// Lets a test act on a client's service directly: kick, lose the connection, list rooms,
        /// or create rooms the client itself would refuse.
        /// </summary>
        readonly Dictionary<IMultiplayer, IMultiplayerService> services = new Dictionary<IMultiplayer, IMultiplayerService>();

        IMultiplayer NewClient()
        {
            // The listener needs the client and the client needs the service. The lambda reads
            // client only when it is called, after the assignment below.
            MultiplayerManager client = null;
            var service = server.NewService(new LazyMultiplayerServiceListener(() => client));
            client = new MultiplayerManager(service, timer: timer);
            services[client] = service;
            return client;
        }

        /// <summary>
        /// Handles only promises that are already settled when Then is attached. A rejection
        /// rethrows its exception, so Assert.Throws sees the original type; a pending promise fails
        /// the test.
        /// </summary>
        static T Result<T>(Promise<T> promise)
        {
            T value = default(T);
            Exception error = null;
            bool done = false;
            promise.Then(v => { value = v; done = true; }).Catch(e => error = e);
            if (error != null)
                throw error;
            Assert.True(done, "promise pending");
            return value;
        }

        IMultiplayer Connected(string id)
        {
            var client = NewClient();
            // The display name is the id in upper case and the level is 3; seat and rename tests
            // rely on both.
            Result(Result(client.Disconnected.Wait).Connect(new User(id, id.ToUpper(), 3, false)));
            return client;
        }

        static IMultiplayerInRoom Room(IMultiplayer client)
        {
            // Fails the test unless the client is in a room.
            return Result(client.InRoom.Wait);
        }

        (IMultiplayer, IMultiplayer) TwoInRoom(int seats)
        {
            var a = Connected("a");
            var b = Connected("b");
            var room = Result(Result(a.ConnectedToMaster.Wait).CreateRoom(new CreateRoomOptions { NumberOfPlayers = seats }));
            // The creator holds seat 0, so the joiner takes another seat.
            Result(Result(b.ConnectedToMaster.Wait).JoinRoom(room.CurrentRoom<Room>().Id, -1));
            return (a, b);
        }

        [Fact]
        public void ConnectEntersConnectedToMaster()
        {
            var a = NewClient();
            IMultiplayerConnectedToMaster entered = null;
            // The event passes the client itself as the new state's value.
            a.ConnectedToMaster.Event += (s, e) => entered = e.Value;
            Assert.True(a.Disconnected.Now);
            Result(Result(a.Disconnected.Wait).Connect(new User("a", "Anna", 3, false)));
            var b = Connected("b");
            Assert.Same(a, entered);
            Assert.True(a.Connected.Now && a.ConnectedToMaster.Now && b.ConnectedToMaster.Now);
            Assert.False(a.Disconnected.Now || a.InRoom.Now);
            Assert.Equal("a", a.Connected.DoNow(c => c.LocalUser.Id, null));
        }

        [Fact]
        public void CreateAndJoinShowBothPlayers()
        {
            var a = Connected("a");
            var b = Connected("b");
            var joined = new List<string>();
            a.Events.UserJoinedRoom += (s, e) => joined.Add(e.Value.Id);
            var room = Result(Result(a.ConnectedToMaster.Wait).CreateRoom(new CreateRoomOptions { NumberOfPlayers = 3 }));
            // b asks for seat 2, which gives "PEP": a in 0, seat 1 empty, b in 2. Only b's arrival
            // is reported to a.
            Result(Result(b.ConnectedToMaster.Wait).JoinRoom(room.CurrentRoom<Room>().Id, 2));

            Assert.True(a.InRoom.Now && b.InRoom.Now && !b.ConnectedToMaster.Now && b.Connected.Now);
            Assert.Equal(new[] { "b" }, joined);
            foreach (var c in new[] { a, b })
            {
                Assert.Equal(new[] { "a", "b" }, Room(c).CurrentRoom<Room>().Players.Select(u => u.Id).OrderBy(x => x));
                Assert.Equal("PEP", Room(c).CurrentRoom<Room>().MatchOrder.ToShortString());
            }

            UserPropertyChangedEventArgs<string> renamed = null;
            a.Events.UserNameChanged += (s, e) => renamed = e;
            Result(b.Connected.Wait).UpdateUserName("Bea");
            // The old name "B" comes from Connected.
            Assert.Equal(("b", "B", "Bea"), (renamed.UserId, renamed.OldValue, renamed.NewValue));
            Assert.Equal("Bea", Room(a).CurrentRoom<Room>().Players.Single(u => u.Id == "b").Name);
        }

        [Fact]
        public void RoomOfVersionNotAllowedIsLeft()
        {
            var a = Connected("a");
            var entering = Result(a.ConnectedToMaster.Wait).CreateRoom(new CreateRoomOptions { NumberOfPlayers = 2, Version = 1 });
            // Entering a version-1 room fails, the client stays at master, and the room is gone
            // from the server.
            Assert.Throws<InvalidOperationException>(() => Result(entering));
            Assert.True(a.ConnectedToMaster.Now && !a.InRoom.Now);
            Assert.Empty(services[a].GetAllRooms());
        }

        [Fact]
        public void MoveSentByOneIsReceivedByTheOther()
        {
            var (a, b) = TwoInRoom(2);
            var received = new List<Move>();
            b.Events.MoveReceived += (s, e) => received.Add(e.Value);
            Result(a.InRoom.Wait).SendMove(new MoveToSend { Type = MoveType.GameAction, Data = new byte[] { 7 } });

            Move move;
            Assert.True(Room(b).ReceiveGameAction(out move));
            Assert.Same(received.Single(), move);
            // Move ids count from 0 per room in sending order, whoever sends; b's move below gets
            // id 1.
            Assert.Equal((0, "a", (byte)7), (move.Id, move.SenderId, move.Data[0]));
            Assert.False(Room(b).ReceiveGameAction(out move));

            Room(b).SendMove(new MoveToSend { Type = MoveType.GameAction, Data = new byte[] { 8 } });
            // Unreliable misc moves are not returned by ReceiveGameAction.
            Room(b).SendMove(new MoveToSend { Type = MoveType.MiscEventUnreliable, Data = new byte[] { 9 } });
            Assert.True(Room(a).ReceiveGameAction(out move));
            Assert.Equal((1, "b"), (move.Id, move.SenderId));
            Assert.False(Room(a).ReceiveGameAction(out move));
        }

        [Fact]
        public void StartMatchSetTurnEndMatch()
        {
            var (a, b) = TwoInRoom(4);
            var seen = new List<string>();
            b.Events.MatchStarted += (s, e) => seen.Add("started " + e.Value.TextContent);
#pragma warning disable 618
            Room(b).RoomStateChanged += (s, e) => seen.Add(e.OldValue + ">" + e.NewValue);
#pragma warning restore 618
            b.Events.CurrentTurnChanged += (s, e) => seen.Add("turn " + e.OldValue + ">" + e.NewValue);
            b.Events.TurnTimerChanged += (s, e) => seen.Add("timer " + e.NewValue);
            b.Events.CustomRoomPropertiesChanged += (s, e) => seen.Add(string.Join(",", e.PropertiesChanged) + "=" + e.NewRoom.CustomProperties["mode"]);
            b.Events.MatchOver += (s, e) => seen.Add("over");

            Assert.True(Room(a).CanStartMatch);
            Room(a).UpdateCustomRoomProperties(new Dictionary<string, object> { { "mode", "scopone" } });
            var init = Result(Room(a).StartMatch(new MatchInitializer { TextContent = "seed" }));
            Assert.Equal("seed", init.TextContent);
            var room = Room(b).CurrentRoom<Room>();
            // Starting the match fills the two empty seats of the 4-seat room with bots of level
            // 1, and the match gets id 1.
            Assert.Equal(("PPBB", 1, 1), (room.MatchOrder.ToShortString(), room.MatchOrder[3].UserLevel, room.CurrentMatchId));
            Room(a).SetTurn(1, "b", 30);
            Room(a).EndMatch();

            // Order seen by b: the property change, the state change, the start, then the turn,
            // its timer, and the end.
            Assert.Equal(new[] { "mode=scopone", "WaitingForFullRoom>InMatch", "started seed", "turn 0>1", "timer 30", "InMatch>MatchOver", "over" }, seen);
            Assert.Equal(RoomState.MatchOver, Room(a).CurrentRoom<Room>().State);
        }

        [Fact]
        public void TurnLeftToItsTimerRaisesUserTimedOut()
        {
            var (a, b) = TwoInRoom(2);
            var timedOut = new List<string>();
            a.Events.UserTimedOut += (s, e) => timedOut.Add("a " + e.Value);
            b.Events.UserTimedOut += (s, e) => timedOut.Add("b " + e.Value);
            Result(Room(a).StartMatch(new MatchInitializer()));
            Room(a).SetTurn(1, "b", 2);
            // The new turn replaces the first one, so the 2-second timer ends nothing.
            Room(a).SetTurn(0, "a", 3);
            timer.Fire(2);
            Assert.Empty(timedOut);
            // The 3-second timeout reaches both clients with value 0.
            timer.Fire(3);
            // A null timer starts no wait, so the second Fire(3) adds no timeout.
            Room(a).SetTurn(1, "b", null);
            timer.Fire(3);
            Assert.Equal(new[] { "a 0", "b 0" }, timedOut);
        }

        [Fact]
        public void LeaveAndKickedFromRoom()
        {
            var (a, b) = TwoInRoom(2);
            var left = new List<string>();
            a.Events.UserLeftRoom += (s, e) => left.Add(e.Value.Id);
            KickedReason kicked = null;
            b.Events.KickedFromRoom += (s, e) => kicked = e.Value;

            // A kick sends b back to master, raises UserLeftRoom for a and frees b's seat.
            services[a].KickPlayer("b", KickedReason.Alone);
            Assert.Equal(KickedReason.Alone, kicked);
            Assert.True(b.ConnectedToMaster.Now && !b.InRoom.Now);
            Assert.Equal(new[] { "b" }, left);
            Assert.Equal("PE", Room(a).CurrentRoom<Room>().MatchOrder.ToShortString());

            // Leaving gives back the client itself at master. The last player leaving removes the
            // room.
            var master = Result(Room(a).LeaveRoom());
            Assert.Same(a, master);
            Assert.True(a.ConnectedToMaster.Now && !a.InRoom.Now);
            Assert.Empty(services[a].GetAllRooms());
        }

        [Fact]
        public void DisconnectRejoinAndRestart()
        {
            var (a, b) = TwoInRoom(2);
            var left = new List<string>();
            b.Events.UserLeftRoom += (s, e) => left.Add(e.Value.Id);
            Room(a).SendMove(new MoveToSend { Type = MoveType.GameAction });
            Result(Room(b).Disconnect());
            Assert.True(b.Disconnected.Now && !b.Connected.Now && !b.InRoom.Now);
            // Sent while b is away; after the rejoin only this move, id 1, is delivered, not move
            // 0 sent before the disconnect.
            Room(a).SendMove(new MoveToSend { Type = MoveType.GameAction });

            var master = Result(Result(b.Disconnected.Wait).Connect(new User("b", "B", 3, false)));
            Result(master.RejoinRoom(1));
            Move move;
            Assert.True(Room(b).ReceiveGameAction(out move));
            Assert.Equal(1, move.Id);
            Assert.False(Room(b).ReceiveGameAction(out move));
            Assert.Equal(new[] { "a", "b" }, Room(a).CurrentRoom<Room>().Players.Select(u => u.Id).OrderBy(x => x));

            // Restart leaves the room for good: a's seat empties to "EP", and a later RejoinRoom
            // throws.
            Assert.Same(a, Result(a.Restart()));
            Assert.True(a.Disconnected.Now && !a.Connected.Now);
            Assert.Equal(new[] { "a" }, left);
            Assert.Equal("EP", Room(b).CurrentRoom<Room>().MatchOrder.ToShortString());
            Assert.Throws<InvalidOperationException>(() => Result(Result(Result(a.Disconnected.Wait).Connect(new User("a", "A", 3, false))).RejoinRoom(0)));
        }

        static Seat Make(string spec)
        {
            // Spec forms: "E"; "I:invitee:sender"; "P" or "B" followed by ":id:name:level".
            var f = spec.Split(':');
            switch (f[0])
            {
                case "E": return Seat.Empty();
                case "I": return Seat.Invitation(f[1], f[2]);
                default: return new Seat(f[0] == "B" ? SeatStatus.Bot : SeatStatus.PlayerSeated, f[1], f[2], int.Parse(f[3]));
            }
        }

        /// <summary>
        /// The rows show: levels 0 and 1, and 250 and 200, compare equal, while 3 and 4 do not; a
        /// new name breaks equality but not CompareUserID; a player and a bot with the same id
        /// match neither way; invites with the same invitee but different senders count as the same
        /// user; an invite and an empty seat match neither way.
        /// </summary>
        [Theory]
        [InlineData("E", "E", true, true)]
        [InlineData("P:x:Anna:0", "P:x:Anna:1", true, true)]
        [InlineData("P:x:Anna:250", "P:x:Anna:200", true, true)]
        [InlineData("P:x:Anna:3", "P:x:Bea:3", false, true)]
        [InlineData("P:x:Anna:3", "P:x:Anna:4", false, true)]
        [InlineData("P:x:Anna:3", "B:x:Anna:3", false, false)]
        [InlineData("I:x:s", "I:x:s", true, true)]
        [InlineData("I:x:s", "I:x:t", false, true)]
        [InlineData("I:x:s", "E", false, false)]
        public void SeatEquality(string left, string right, bool equal, bool sameUser)
        {
            Seat a = Make(left), b = Make(right);
            Assert.Equal(equal, a == b);
            Assert.Equal(equal, a.Equals((object)b));
            Assert.Equal(!equal, a != b);
            if (equal)
                Assert.Equal(a.GetHashCode(), b.GetHashCode());
            Assert.Equal(sameUser, Seat.CompareUserID.Equals(a, b));
            if (sameUser)
                Assert.Equal(Seat.CompareUserID.GetHashCode(a), Seat.CompareUserID.GetHashCode(b));
            // Comparing with null is false both through the operator and through Equals.
            Assert.False(a == null || a.Equals(null));
        }

        [Fact]
        public void KickedReasonCodes()
        {
            // New with a known code returns the existing instance and ignores the new text.
            Assert.Same(KickedReason.Alone, KickedReason.New(1, "other"));
            Assert.Same(KickedReason.RestartPaused, (KickedReason)2);
            Assert.Equal(3, (int)KickedReason.MySeatBecameEmpty);
            // An unregistered code converts to a reason with text "unknown" whose hash code is the
            // code itself.
            KickedReason unknown = 9;
            Assert.Equal(("unknown", 9), (unknown.Reason, unknown.GetHashCode()));
            Assert.True(unknown == (KickedReason)9 && unknown != KickedReason.None);
            // New registers code 10 with text "x". Later, New(10, "y") and a cast of 10 both
            // return that same instance.
            Assert.Equal("x", KickedReason.New(10, "x").Reason);
            Assert.Same(KickedReason.New(10, "y"), (KickedReason)10);
        }

        [Theory]
        [InlineData(SeatStatus.Empty, false)]
        [InlineData(SeatStatus.InvitePending, false)]
        [InlineData(SeatStatus.PlayerSeated, true)]
        [InlineData(SeatStatus.Bot, true)]
        public void SeatStatusIsBotOrHuman(SeatStatus status, bool expected)
        {
            Assert.Equal(expected, status.IsBotOrHuman());
            // ToShortString writes one letter for each seat status: E, I, P and B.
            Assert.Equal("EIPB", new[] { Make("E"), Make("I:x:s"), Make("P:x:n:1"), Make("B:y:n:1") }.ToShortString());
        }
    }
}
