// Stand-in for the game's multiplayer server: one in-memory server shared by several clients, each
// talking to it through its own IMultiplayerService (NewService). It keeps rooms, seats, users and
// each room's game actions, and passes moves, match starts and ends, room and user property changes
// and users joining and leaving to the other clients' listeners, synchronously on the caller's thread.
// Invites, friends and messages are not served (NotSupportedException).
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
        int roomCount;

        /// <summary>A connection to this server whose callbacks go to listener.</summary>
        public IMultiplayerService NewService(IMultiplayerServiceListener listener)
        {
            return new Service(this, listener);
        }

        class ServerRoom
        {
            public RoomProperties P;
            public readonly List<Move> Moves = new List<Move>();
        }

        class Service : IMultiplayerService
        {
            readonly MultiplayerServer server;
            readonly IMultiplayerServiceListener listener;
            User me;
            ServerRoom room, lastRoom;
            int nextMoveId;

            public Service(MultiplayerServer server, IMultiplayerServiceListener listener)
            {
                this.server = server;
                this.listener = listener;
            }

            public Promise Connect(User user)
            {
                me = Copy(user);
                server.sessions.Add(this);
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
                return Promise.Fulfilled();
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
                return Enter(r, 0);
            }

            /// <summary>Seats the user in the first empty seat, or in the one it is invited to.</summary>
            public Promise<Room> JoinRoom(string roomName)
            {
                var r = server.rooms.FirstOrDefault(x => x.P.Id == roomName);
                if (r == null)
                    return Fail<Room>("No room " + roomName);
                var seat = r.P.MatchOrder.ToList().FindIndex(s => s.Status == SeatStatus.Empty || s.Status == SeatStatus.InvitePending && s.UserId == me.Id);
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
                    server.rooms.Remove(r);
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

            public Promise<Invite> InvitePlayer(string playerId) { throw new NotSupportedException(); }
            public Promise CancelInvite(string friendId) { throw new NotSupportedException(); }
            public Promise<Room> AcceptInvite(string friendId) { throw new NotSupportedException(); }
            public Promise RefuseInvite(string friendId) { throw new NotSupportedException(); }
            public bool AddFriends(string[] friendIds) { throw new NotSupportedException(); }
            public bool RemoveFriends(string[] friendIds) { throw new NotSupportedException(); }
            public bool SendPrivateNotification(string friendId, string message) { throw new NotSupportedException(); }
            public bool SendBroadcast(byte[] message) { throw new NotSupportedException(); }
            public void SetChatStatus(ChatStatusCode statusCode) { throw new NotSupportedException(); }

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
                return Set(new RoomProperties { CurrentTurn = nextTurn, TurnTimer = timeout });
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
