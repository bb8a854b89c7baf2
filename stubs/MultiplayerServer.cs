// Stand-in for the game's multiplayer server: one in-memory server shared by several clients, each
// talking to it through its own IMultiplayerService (NewService). It keeps rooms, seats, users and
// each room's game actions, and passes moves, match starts and ends, room and user property changes
// and users joining and leaving to the other clients' listeners, synchronously on the caller's thread;
// also invites (made with an IInviteFactory), friends' online status, private notifications,
// broadcasts and room list counts. LoseConnection makes a client lose its connection (and fail
// reconnects); RecoverBegin/RecoverEnd calls are logged in Recoveries. Chat status is not served.
using System;
using System.Collections.Generic;
using System.Linq;
using VelteVio.Foundation.Async;
using VelteVio.Multiplayer;
using VelteVio.Multiplayer.Backend;

namespace Scopa.Stubs
{
    public class MultiplayerServer
    {
        readonly List<Service> sessions = new List<Service>();
        readonly List<ServerRoom> rooms = new List<ServerRoom>();
        readonly List<Invite> invites = new List<Invite>();
        readonly IInviteFactory inviteFactory;
        int roomCount, inviteCount;

        /// <summary>The arguments of every RecoverBegin and RecoverEnd call, in order.</summary>
        public readonly List<EventArgs> Recoveries = new List<EventArgs>();

        public MultiplayerServer(IInviteFactory inviteFactory = null)
        {
            this.inviteFactory = inviteFactory ?? new InviteFactory();
        }

        /// <summary>A connection to this server whose callbacks go to listener.</summary>
        public IMultiplayerService NewService(IMultiplayerServiceListener listener)
        {
            return new Service(this, listener);
        }

        /// <summary>
        /// The connection of that service drops (its seat stays, as on Disconnect) and its listener
        /// is told; its next failedReconnects Connect calls fail.
        /// </summary>
        public void LoseConnection(IMultiplayerService service, int failedReconnects = 0)
        {
            var s = (Service)service;
            s.FailConnects = failedReconnects;
            s.Disconnect();
            s.Listener.OnLostConnection();
        }

        class InviteFactory : IInviteFactory
        {
            public Invite CreateInvite(string friendId, Room currentRoom)
            {
                return new Invite { ReceiverId = friendId, RoomId = currentRoom.Id, RoomProperties = currentRoom.CustomProperties };
            }

            public Invite CreateInvite(string senderId, string roomId, IDictionary<string, object> roomProperties)
            {
                return new Invite { SenderId = senderId, RoomId = roomId, RoomProperties = roomProperties };
            }
        }

        class ServerRoom
        {
            public RoomProperties P;
            public readonly List<Move> Moves = new List<Move>();
        }

        class Service : IMultiplayerServiceRecover
        {
            readonly MultiplayerServer server;
            readonly IMultiplayerServiceListener listener;
            readonly HashSet<string> friends = new HashSet<string>();
            User me;
            ServerRoom room, lastRoom;
            int nextMoveId;
            public int FailConnects;

            public IMultiplayerServiceListener Listener { get { return listener; } }

            public Service(MultiplayerServer server, IMultiplayerServiceListener listener)
            {
                this.server = server;
                this.listener = listener;
            }

            /// <summary>Another connection of the same user is dropped and told its connection was stolen.</summary>
            public Promise Connect(User user)
            {
                if (FailConnects > 0)
                {
                    FailConnects--;
                    return Fail<object>("Cannot connect");
                }
                foreach (var old in server.sessions.Where(s => s.me.Id == user.Id).ToList())
                {
                    old.Disconnect();
                    old.listener.OnConnectionStolen();
                }
                me = Copy(user);
                server.sessions.Add(this);
                ToFriends(ChatStatusCode.Online);
                return Promise.Fulfilled();
            }

            /// <summary>The seat stays taken, so RejoinRoom can come back to it.</summary>
            public Promise Disconnect()
            {
                if (room != null)
                {
                    room.P.Players.Remove(me);
                    ToRoom(false, l => l.OnUserLeft(Copy(me)));
                }
                lastRoom = room;
                room = null;
                server.sessions.Remove(this);
                ToFriends(ChatStatusCode.Offline);
                return Promise.Fulfilled();
            }

            void ToFriends(ChatStatusCode status)
            {
                foreach (var s in server.sessions.Where(s => s != this && s.friends.Contains(me.Id)).ToList())
                    s.listener.OnFriendStatusChanged(me.Id, status);
            }

            void RoomListUpdated()
            {
                foreach (var s in server.sessions.ToList())
                    s.listener.OnRoomListUpdated(server.rooms.Count);
            }

            public Promise<Room> CreateRoom(CreateRoomOptions o)
            {
                var r = new ServerRoom { P = new RoomProperties
                {
                    Id = "room-" + ++server.roomCount, Version = o.Version, NumberOfPlayers = o.NumberOfPlayers,
                    Players = new List<User>(), MatchOrder = Enumerable.Range(0, o.NumberOfPlayers).Select(i => Seat.Empty()).ToList(),
                    CurrentTurn = 0, TurnTimer = o.TurnTimer ?? 0, CurrentMatchId = 0, State = RoomState.WaitingForFullRoom,
                    Skill = o.Skill, Visible = o.Visible, CustomProperties = new Dictionary<string, object>(o.CustomProperties ?? new Dictionary<string, object>()),
                } };
                server.rooms.Add(r);
                RoomListUpdated();
                return Enter(r, 0);
            }

            /// <summary>Seats the user in the first empty seat, or in the one it is invited to.</summary>
            public Promise<Room> JoinRoom(string roomName)
            {
                var r = server.rooms.FirstOrDefault(x => x.P.Id == roomName);
                if (r == null)
                    return Fail<Room>("No room " + roomName);
                var seat = r.P.MatchOrder.ToList().FindIndex(s => s.Status == SeatStatus.InvitePending && s.UserId == me.Id);
                if (seat < 0)
                    seat = r.P.MatchOrder.ToList().FindIndex(s => s.Status == SeatStatus.Empty);
                return seat < 0 ? Fail<Room>("Room full") : Enter(r, seat);
            }

            public Promise<Room> JoinRandomRoom(IJoinRandomRoomArgs args, PromiseCancellationToken token = null)
            {
                var r = server.rooms.FirstOrDefault(x => x.P.Visible == true && x.P.State == RoomState.WaitingForFullRoom
                    && (args.MaxPlayers <= 0 || x.P.NumberOfPlayers == args.MaxPlayers) && x.P.MatchOrder.Any(s => s.Status == SeatStatus.Empty));
                return r == null ? Fail<Room>("No room to join") : JoinRoom(r.P.Id);
            }

            Promise<Room> Enter(ServerRoom r, int seat)
            {
                r.P.MatchOrder[seat] = new Seat(SeatStatus.PlayerSeated, me.Id, me.Name, me.Level);
                r.P.Players.Add(me);
                room = r;
                ToRoom(false, l => l.OnUserJoined(Copy(me)));
                ToRoom(false, l => l.OnRoomPropertiesChanged(new RoomProperties { MatchOrder = r.P.MatchOrder.ToList() }));
                return Done(new Room(Snapshot()));
            }

            /// <summary>Back to the room left by Disconnect; game actions from the last received id on are sent again.</summary>
            public Promise<Room> RejoinRoom()
            {
                if (lastRoom == null)
                    return Fail<Room>("No room to rejoin");
                room = lastRoom;
                lastRoom = null;
                room.P.Players.Add(me);
                ToRoom(false, l => l.OnUserJoined(Copy(me)));
                foreach (var move in room.Moves.Where(m => m.Id >= nextMoveId).ToList())
                    listener.OnMoveReceived(move);
                return Done(new Room(Snapshot()));
            }

            public Promise LeaveRoom()
            {
                if (room != null)
                    Leave();
                return Promise.Fulfilled();
            }

            void Leave()
            {
                var r = room;
                r.P.Players.Remove(me);
                var seat = r.P.MatchOrder.ToList().FindIndex(s => s.UserId == me.Id);
                if (seat >= 0)
                    r.P.MatchOrder[seat] = Seat.Empty();
                ToRoom(false, l => l.OnUserLeft(Copy(me)));
                ToRoom(false, l => l.OnRoomPropertiesChanged(new RoomProperties { MatchOrder = r.P.MatchOrder.ToList() }));
                room = null;
                if (r.P.Players.Count == 0 && !r.P.MatchOrder.Any(s => s.Status == SeatStatus.PlayerSeated))
                {
                    server.rooms.Remove(r);
                    RoomListUpdated();
                }
            }

            /// <summary>Game actions are kept for rejoins; a PingSelf move goes back to its sender only.</summary>
            public Promise SendMove(Move move)
            {
                if (move.Type == MoveType.GameAction)
                    room.Moves.Add(move);
                if (move.Type == MoveType.PingSelf)
                    listener.OnMoveReceived(move);
                else
                    ToRoom(false, l => l.OnMoveReceived(move));
                return Promise.Fulfilled();
            }

            public void KickPlayer(string playerId, KickedReason reason)
            {
                var target = server.sessions.FirstOrDefault(s => s.room == room && s.me.Id == playerId);
                if (target == null)
                    return;
                target.Leave();
                target.listener.OnKicked(reason);
            }

            Service Online(string userId)
            {
                return server.sessions.FirstOrDefault(s => s.me.Id == userId);
            }

            /// <summary>The sender gets the invite made from its room, the receiver the one made from the room's data.</summary>
            public Promise<Invite> InvitePlayer(string playerId)
            {
                var to = Online(playerId);
                if (to == null || room == null)
                    return Fail<Invite>("Cannot invite " + playerId);
                var sent = server.inviteFactory.CreateInvite(playerId, new Room(Snapshot()));
                var received = server.inviteFactory.CreateInvite(me.Id, room.P.Id, new Dictionary<string, object>(room.P.CustomProperties));
                sent.Id = received.Id = "invite-" + ++server.inviteCount;
                sent.SenderId = received.SenderId = me.Id;
                sent.ReceiverId = received.ReceiverId = playerId;
                server.invites.Add(sent);
                to.listener.OnInviteReceived(received);
                return Done(sent);
            }

            /// <summary>Removes the invite from sender to receiver and tells the other side with told.</summary>
            Invite Answer(string senderId, string receiverId, Action<IMultiplayerServiceListener, string> told)
            {
                var invite = server.invites.FirstOrDefault(i => i.SenderId == senderId && i.ReceiverId == receiverId);
                if (invite == null)
                    return null;
                server.invites.Remove(invite);
                var other = Online(senderId == me.Id ? receiverId : senderId);
                if (other != null)
                    told(other.listener, invite.Id);
                return invite;
            }

            public Promise CancelInvite(string friendId)
            {
                Answer(me.Id, friendId, (l, id) => l.OnInviteCanceled(id));
                return Promise.Fulfilled();
            }

            /// <summary>Leaves the room it is in and joins the invited seat.</summary>
            public Promise<Room> AcceptInvite(string friendId)
            {
                var invite = server.invites.FirstOrDefault(i => i.SenderId == friendId && i.ReceiverId == me.Id);
                if (invite == null)
                    return Fail<Room>("No invite from " + friendId);
                if (room != null)
                    Leave();
                var joined = JoinRoom(invite.RoomId);
                Answer(friendId, me.Id, (l, id) => l.OnInviteAccepted(id));
                return joined;
            }

            public Promise RefuseInvite(string friendId)
            {
                Answer(friendId, me.Id, (l, id) => l.OnInviteRefused(id));
                return Promise.Fulfilled();
            }

            /// <summary>Tells this client each new friend's status at once, then its changes.</summary>
            public bool AddFriends(string[] friendIds)
            {
                foreach (var id in friendIds.Where(friends.Add))
                    listener.OnFriendStatusChanged(id, Online(id) != null ? ChatStatusCode.Online : ChatStatusCode.Offline);
                return true;
            }

            public bool RemoveFriends(string[] friendIds)
            {
                friends.ExceptWith(friendIds);
                return true;
            }

            public bool SendPrivateNotification(string friendId, string message)
            {
                var to = Online(friendId);
                if (to != null)
                    to.listener.OnNotificationMessageReceived(me.Id, message);
                return to != null;
            }

            /// <summary>Goes to every other connected client.</summary>
            public bool SendBroadcast(byte[] message)
            {
                foreach (var s in server.sessions.Where(s => s != this).ToList())
                    s.listener.OnBroadcastReceived(me.Id, message);
                return true;
            }

            public void SetChatStatus(ChatStatusCode statusCode) { throw new NotSupportedException(); }

            public void RecoverBegin(RecoverStartEventArgs args)
            {
                server.Recoveries.Add(args);
            }

            public void RecoverEnd(RecoverEndEventArgs args)
            {
                server.Recoveries.Add(args);
            }

            public Room GetCurrentRoom()
            {
                return room == null ? null : new Room(Snapshot());
            }

            public void SyncCurrentRoom()
            {
                if (room != null)
                    listener.OnRoomPropertiesChanged(Snapshot());
            }

            public IEnumerable<Room> GetAllRooms()
            {
                return server.rooms.Select(r => new Room(Snapshot(r))).ToList();
            }

            public Promise MakeRoomPublic(int? setTimer)
            {
                return Set(new RoomProperties { Visible = true, TurnTimer = setTimer });
            }

            public bool IsReady { get { return server.sessions.Contains(this); } }
            public bool RoomVisible { get { return room != null && room.P.Visible == true; } }
            public bool CanStartMatch { get { return room != null && room.P.State != RoomState.InMatch; } }

            public Promise SetSeat(int seatNumber, Seat seat, int? timeout)
            {
                room.P.MatchOrder[seatNumber] = seat;
                return Set(new RoomProperties { MatchOrder = room.P.MatchOrder.ToList() });
            }

            public void UpdateRoomTimer(int time)
            {
                Set(new RoomProperties { TurnTimer = time });
            }

            public Promise<MatchInitializer> StartMatch(int matchId, MatchInitializer matchInitializer)
            {
                Set(new RoomProperties { State = RoomState.InMatch, CurrentMatchId = matchId, MatchInitializer = matchInitializer, CurrentTurn = 0 });
                ToRoom(true, l => l.OnMatchStarted(matchId, matchInitializer));
                return Done(matchInitializer);
            }

            public void Rematch()
            {
                var matchId = room.P.CurrentMatchId ?? 0;
                ToRoom(true, l => l.OnRematch(matchId));
            }

            public Promise EndMatch(int timeout)
            {
                var matchId = room.P.CurrentMatchId ?? 0;
                Set(new RoomProperties { State = RoomState.MatchOver });
                ToRoom(true, l => l.OnMatchOver(matchId));
                return Promise.Fulfilled();
            }

            public Promise SetTurn(int nextTurn, string nextPlayer, int? timeout)
            {
                return Set(new RoomProperties { CurrentTurn = nextTurn, TurnTimer = timeout ?? 0 });
            }

            public Promise UpdateCustomRoomProperties(IDictionary<string, object> customProperties)
            {
                var custom = new Dictionary<string, object>(room.P.CustomProperties);
                foreach (var pair in customProperties)
                    custom[pair.Key] = pair.Value;
                return Set(new RoomProperties { CustomProperties = custom });
            }

            public Promise SetRestartForMatchId(int currentMatchId)
            {
                me.RestartForMatchId = currentMatchId;
                return ToUser(l => l.OnUserRestartForMatchIdChanged(me.Id, currentMatchId));
            }

            public Promise SetReadyToStart(int flags)
            {
                me.ReadyToStart = flags;
                return ToUser(l => l.OnUserReadyToStartChanged(me.Id, flags));
            }

            public void SetLastReceivedMoveId(int nextGameActionId)
            {
                nextMoveId = nextGameActionId;
            }

            public Promise UpdateUserName(string name)
            {
                me.Name = name;
                return ToUser(l => l.OnUserNameChanged(me.Id, name));
            }

            public Promise UpdateUserLevel(int level)
            {
                me.Level = level;
                return ToUser(l => l.OnUserLevelChanged(me.Id, level));
            }

            public Promise SetUserPaused(bool paused)
            {
                me.SelfPaused = paused;
                return ToUser(l => l.OnUserSelfPauseChanged(me.Id, paused));
            }

            public Promise UpdateUserSkill(int skill)
            {
                me.Skill = skill;
                return ToUser(l => l.OnUserSkillChanged(me.Id, skill));
            }

            /// <summary>Puts the set properties over the room's and tells everyone in it.</summary>
            Promise Set(RoomProperties change)
            {
                room.P = new Room(room.P).With(change);
                ToRoom(true, l => l.OnRoomPropertiesChanged(change));
                return Promise.Fulfilled();
            }

            /// <summary>Calls the listeners of the room's connected users, this one's only when self.</summary>
            void ToRoom(bool self, Action<IMultiplayerServiceListener> call)
            {
                foreach (var s in server.sessions.Where(s => s.room == room && room != null && (self || s != this)).ToList())
                    call(s.listener);
            }

            /// <summary>A change of this user goes to everyone in its room, or to itself when in none.</summary>
            Promise ToUser(Action<IMultiplayerServiceListener> call)
            {
                if (room != null)
                    ToRoom(true, call);
                else
                    call(listener);
                return Promise.Fulfilled();
            }

            RoomProperties Snapshot(ServerRoom r = null)
            {
                var p = (r ?? room).P;
                return new Room(p).With(new RoomProperties
                {
                    Players = p.Players.Select(Copy).ToList(),
                    MatchOrder = p.MatchOrder.ToList(),
                    CustomProperties = new Dictionary<string, object>(p.CustomProperties),
                });
            }
        }

        static User Copy(User u)
        {
            return new User(u.Id, u.Name, u.Level, u.SelfPaused) { Skill = u.Skill, ReadyToStart = u.ReadyToStart, RestartForMatchId = u.RestartForMatchId };
        }

        static Promise<T> Done<T>(T value)
        {
            var source = new PromiseResolutionSource<T>();
            source.Fulfill(value);
            return source.Promise;
        }

        static Promise<T> Fail<T>(string message)
        {
            return Promise.Fulfilled().Then<T>(() => { throw new InvalidOperationException(message); });
        }
    }
}
