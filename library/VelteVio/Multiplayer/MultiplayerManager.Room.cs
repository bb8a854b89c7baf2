/*
 * Keeps the client's view of the current room and the flow of game actions through it. Every way
 * into a room first calls ResetMoves, so the action queue and the id counter start over. Entering
 * then goes through Enter, which checks the room's version before it stores a room built by
 * roomFactory and switches to the Room state. Sent and received game actions share
 * nextGameActionId and the gameActions queue, which change only under a lock on the queue, and
 * each change tells the service which id it expects next. The service callbacks never edit the
 * room object itself; they build a new room from the old one and the changed properties, store it,
 * and raise an event for each value that differs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelteVio.Foundation;
using VelteVio.Foundation.Async;
using VelteVio.Foundation.EventExtensions;
using VelteVio.Multiplayer.Backend;

namespace VelteVio.Multiplayer
{
    /// <summary>
    /// Rooms, moves and matches.
    /// </summary>
    public partial class MultiplayerManager
    {
        /// <summary>
        /// Game actions received but not yet read through ReceiveGameAction, oldest first; the lock
        /// on this queue also guards nextGameActionId.
        /// </summary>
        readonly Queue<Move> gameActions = new Queue<Move>();
        Room currentRoom;
        /// <summary>
        /// Id of the next game action, whether the local client sends it or it comes from the
        /// server.
        /// </summary>
        int nextGameActionId;
        /// <summary>The room as the last turn setting left it.</summary>
        Room turnSet;

        #region Entering and leaving rooms

        public Promise<IMultiplayerInRoom> CreateRoom(CreateRoomOptions roomOptions)
        {
            // The reset happens before the request goes out, so nothing from an earlier room stays
            // queued or counted.
            ResetMoves(0);
            return Enter(service.CreateRoom(roomOptions));
        }

        /// <summary>
        /// The server seats a joining user in the first free seat; a valid seatNumber other than
        /// that one moves the user there, when it is empty.
        /// </summary>
        public Promise<IMultiplayerInRoom> JoinRoom(string roomId, int seatNumber)
        {
            ResetMoves(0);
            var joined = Enter(service.JoinRoom(roomId));
            // The caller's promise completes only after the seat change and yields the same value
            // Enter gave.
            return joined.Then(() => MoveToSeat(seatNumber)).Then<IMultiplayerInRoom>(() => joined);
        }

        Promise MoveToSeat(int seatNumber)
        {
            // Reads currentRoom as Enter just stored it. Example: a user in seat 0 asking for an
            // empty seat 2 first has seat 0 copied into seat 2, then seat 0 emptied, so the user
            // holds a seat between the two steps.
            var seats = currentRoom.MatchOrder;
            var mine = Array.FindIndex(seats, s => s.UserId == LocalUser.Id);
            // If the user is not seated, the seat is out of range or the target is taken, the
            // seating stays as the server chose it.
            if (mine < 0 || seatNumber < 0 || seatNumber >= seats.Length || seats[seatNumber].Status != SeatStatus.Empty)
                return Promise.Fulfilled();
            return service.SetSeat(seatNumber, seats[mine], null).Then(() => service.SetSeat(mine, Seat.Empty(), null));
        }

        public Promise<IMultiplayerInRoom> JoinRandomRoom(IJoinRandomRoomArgs joinRandomRoomArgs, PromiseCancellationToken cancel = null)
        {
            ResetMoves(0);
            return Enter(service.JoinRandomRoom(joinRandomRoomArgs, cancel));
        }

        /// <summary>
        /// The server sends again the game actions from lastMoveId on.
        /// </summary>
        public Promise<IMultiplayerInRoom> RejoinRoom(int lastMoveId)
        {
            // lastMoveId becomes the next expected id, so the replayed actions are counted from
            // it.
            ResetMoves(lastMoveId);
            return Enter(service.RejoinRoom());
        }

        public Promise<IMultiplayerConnectedToMaster> LeaveRoom()
        {
            // State is cleared only after leaving succeeds; a failed leave keeps the room and the
            // state.
            return service.LeaveRoom().Then<IMultiplayerConnectedToMaster>(() =>
            {
                currentRoom = null;
                GoTo(Where.Master);
                return Fulfilled<IMultiplayerConnectedToMaster>(this);
            });
        }

        /// <summary>
        /// A room of a version outside the config's bounds is left again and the promise fails.
        /// </summary>
        Promise<IMultiplayerInRoom> Enter(Promise<Room> joining)
        {
            return joining.Then<IMultiplayerInRoom>(room =>
            {
                if (!config.IsRoomVersionAllowed(room.Version))
                {
                    // The leave is not awaited, and the throw fails the promise at once.
                    service.LeaveRoom();
                    throw new InvalidOperationException(string.Format("Room version {0} is not allowed", room.Version));
                }
                currentRoom = roomFactory.Create(room.Properties);
                GoTo(Where.Room);
                return this;
            });
        }

        void ResetMoves(int nextId)
        {
            lock (gameActions)
            {
                gameActions.Clear();
                nextGameActionId = nextId;
            }
            // The service is told the id it should send next, as every other call to
            // SetLastReceivedMoveId does.
            service.SetLastReceivedMoveId(nextId);
        }

        public T CurrentRoom<T>() where T : Room
        {
            // Null when not in a room; a T that does not match the room object's type throws
            // InvalidCastException.
            return (T)currentRoom;
        }

        #endregion

        #region In the room

        public Promise SetReadyToStart(int flags)
        {
            return service.SetReadyToStart(flags);
        }

        public bool CanStartMatch { get { return service.CanStartMatch; } }

        /// <summary>
        /// Bots of the config's BotSkill fill the empty seats first; the match gets the next id.
        /// </summary>
        public Promise<MatchInitializer> StartMatch(MatchInitializer matchInitializerCandidate)
        {
            // A snapshot of the room, so later property updates do not change which seats get
            // filled or which match id is used.
            var room = currentRoom;
            // Each fill is wrapped in a function, so no seat request starts until Promise.Sequence
            // calls it, and each bot is made only when its step runs. Example: seats [player,
            // empty, empty] in match 3 put bots in seats 1 and 2, then ask to start match 4.
            var fills = Enumerable.Range(0, room.MatchOrder.Length)
                .Where(i => room.MatchOrder[i].Status == SeatStatus.Empty)
                .Select(i => (Func<Promise>)(() =>
                {
                    var bot = botFactory.Create(config.BotSkill);
                    return service.SetSeat(i, new Seat(SeatStatus.Bot, bot.Id, bot.Name, bot.Level), null);
                }))
                .ToList();
            return Promise.Sequence(fills).Then(() => service.StartMatch(room.CurrentMatchId + 1, matchInitializerCandidate));
        }

        /// <summary>
        /// Game actions get the room's next move id, which is then recorded as seen.
        /// </summary>
        public Promise SendMove(MoveToSend move)
        {
            // Moves of other types keep id -1 and do not advance the counter.
            var sent = new Move { Id = -1, Type = move.Type, SenderId = LocalUser.Id, Data = move.Data };
            if (move.Type == MoveType.GameAction)
            {
                // Example: with nextGameActionId at 5 the move gets id 5, the counter becomes 6
                // and the service is told 6.
                lock (gameActions)
                    sent.Id = nextGameActionId++;
                service.SetLastReceivedMoveId(sent.Id + 1);
            }
            return service.SendMove(sent);
        }

        public bool ReceiveGameAction(out Move move)
        {
            lock (gameActions)
            {
                // Returns false, with move null, when the queue is empty, so callers can loop
                // until it returns false.
                move = gameActions.Count > 0 ? gameActions.Dequeue() : null;
                return move != null;
            }
        }

        public Promise SetTurn(int nextTurn, string nextPlayer, int? timeout)
        {
            return service.SetTurn(nextTurn, nextPlayer, timeout);
        }

        public Promise EndMatch()
        {
            return service.EndMatch(0);
        }

        public Promise AskRematch()
        {
            // The service call is not awaited; the returned promise is already fulfilled and tells
            // nothing about the rematch request.
            service.Rematch();
            return Promise.Fulfilled();
        }

        public Promise UpdateCustomRoomProperties(IDictionary<string, object> customProperties)
        {
            return service.UpdateCustomRoomProperties(customProperties);
        }

        #endregion

        #region Service callbacks

        /// <summary>
        /// Every move raises MoveReceived; game actions also wait for ReceiveGameAction.
        /// </summary>
        public void OnMoveReceived(Move move)
        {
            if (move.Type == MoveType.GameAction)
            {
                lock (gameActions)
                {
                    gameActions.Enqueue(move);
                    // Max keeps the counter from going back when an older action is replayed: with
                    // the counter at 7, action 4 leaves it at 7 and action 9 raises it to 10.
                    nextGameActionId = Math.Max(nextGameActionId, move.Id + 1);
                }
                service.SetLastReceivedMoveId(nextGameActionId);
            }
            // Raised after the lock is released and for game actions too, so a handler may call
            // ReceiveGameAction straight away.
            MoveReceived.SafeInvoke(this, new SingleEventArgs<Move>(move));
        }

        public void OnUserJoined(User user)
        {
            // Any entry with the same id is dropped before the user is appended, so a rejoin does
            // not list the user twice; the event fires even outside a room.
            if (currentRoom != null)
                currentRoom = roomFactory.Create(currentRoom.With(new RoomProperties
                {
                    Players = currentRoom.Players.Where(u => u.Id != user.Id).Concat(new[] { user }).ToList()
                }));
            UserJoinedRoom.SafeInvoke(this, new SingleEventArgs<User>(user));
        }

        public void OnUserLeft(User user)
        {
            if (currentRoom != null)
                currentRoom = roomFactory.Create(currentRoom.With(new RoomProperties
                {
                    Players = currentRoom.Players.Where(u => u.Id != user.Id).ToList()
                }));
            UserLeftRoom.SafeInvoke(this, new SingleEventArgs<User>(user));
        }

        public void OnKicked(KickedReason reason)
        {
            currentRoom = null;
            // While an invite waits, the client stays on it. Only the state to return to becomes
            // Master, so refusing or losing the invite does not lead back to the room.
            if (where == Where.Invited)
                beforeInvite = Where.Master;
            else
                GoTo(Where.Master);
            KickedFromRoom.SafeInvoke(this, new SingleEventArgs<KickedReason>(reason));
        }

        public void OnMatchStarted(int matchId, MatchInitializer matchInitializer)
        {
            MatchStarted.SafeInvoke(this, new SingleEventArgs<MatchInitializer>(matchInitializer));
        }

        public void OnMatchOver(int matchId)
        {
            if (MatchOver != null)
                MatchOver(this, EventArgs.Empty);
        }

        public void OnRematch(int matchId)
        {
            if (Rematch != null)
                Rematch(this, EventArgs.Empty);
        }

        /// <summary>
        /// The set properties make a new room; each one whose value changed raises its event.
        /// </summary>
        public void OnRoomPropertiesChanged(RoomProperties properties)
        {
            // Updates that arrive outside a room are dropped without any event.
            var old = currentRoom;
            if (old == null)
                return;
            var room = currentRoom = roomFactory.Create(old.With(properties));
            RaiseChanged(NumberOfPlayersChanged, old.NumberOfPlayers, room.NumberOfPlayers);
            // A turn in the update restarts the turn wait even when it equals the old turn, and
            // this happens before CurrentTurnChanged is raised.
            if (properties.CurrentTurn != null)
                WaitForTurn(room);
            RaiseChanged(CurrentTurnChanged, old.CurrentTurn, room.CurrentTurn);
            RaiseChanged(TurnTimerChanged, old.TurnTimer, room.TurnTimer);
            RaiseChanged(RoomStateChanged, old.State, room.State);
            // Seats are compared one by one with their own equality, and the whole arrays go into
            // the event.
            if (!old.MatchOrder.SequenceEqual(room.MatchOrder))
                MatchOrderChanged.SafeInvoke(this, new ValueChangedEventArgs<Seat[]>(old.MatchOrder, room.MatchOrder));
            RaiseChanged(VisibilityChanged, old.Visible, room.Visible);
            RaiseChanged(RoomSkillChanged, old.Skill, room.Skill);
            // Keys from both sides are compared with object.Equals, a missing key counting as
            // null, so a key that held null and was removed raises nothing. Example: old {a:1,
            // b:2} and new {a:1, c:3} report b and c.
            var keys = old.CustomProperties.Keys.Union(room.CustomProperties.Keys)
                .Where(k => !Equals(Value(old.CustomProperties, k), Value(room.CustomProperties, k))).ToList();
            if (keys.Count > 0)
                CustomRoomPropertiesChanged.SafeInvoke(this, new RoomPropertiesChangedEventArgs { OldRoom = old, NewRoom = room, PropertiesChanged = keys });
        }

        /// <summary>
        /// A turn set with a timer raises UserTimedOut once the timer's seconds pass, unless another
        /// turn was set, the match changed or the client left the room meanwhile.
        /// </summary>
        void WaitForTurn(Room room)
        {
            // Storing the room here makes the callback of any earlier timer find a different
            // turnSet and do nothing.
            turnSet = room;
            if (room.TurnTimer > 0)
                timer.WaitFor(room.TurnTimer).Then(() =>
                {
                    // The id and match id are compared instead of the object, because currentRoom
                    // is rebuilt on every update.
                    if (turnSet == room && currentRoom != null && currentRoom.Id == room.Id && currentRoom.CurrentMatchId == room.CurrentMatchId)
                        UserTimedOut.SafeInvoke(this, new SingleEventArgs<int>(room.CurrentTurn));
                });
        }

        void RaiseChanged<T>(EventHandler<ValueChangedEventArgs<T>> handler, T oldValue, T newValue)
        {
            // Uses the type's default equality, so an event fires only when the value really
            // changed.
            if (!EqualityComparer<T>.Default.Equals(oldValue, newValue))
                handler.SafeInvoke(this, new ValueChangedEventArgs<T>(oldValue, newValue));
        }

        static object Value(IDictionary<string, object> d, string key)
        {
            object value;
            return d.TryGetValue(key, out value) ? value : null;
        }

        public void OnUserNameChanged(string userId, string name)
        {
            UserChanged(UserNameChanged, userId, name, u => u.Name, (u, v) => u.Name = v);
        }

        public void OnUserLevelChanged(string userId, int level)
        {
            UserChanged(UserLevelChanged, userId, level, u => u.Level, (u, v) => u.Level = v);
        }

        public void OnUserReadyToStartChanged(string userId, int flags)
        {
            UserChanged(UserReadyToStartChanged, userId, flags, u => u.ReadyToStart, (u, v) => u.ReadyToStart = v);
        }

        public void OnUserRestartForMatchIdChanged(string userId, int match)
        {
            UserChanged(UserRestartForMatchIdChanged, userId, match, u => u.RestartForMatchId, (u, v) => u.RestartForMatchId = v);
        }

        public void OnUserSelfPauseChanged(string userId, bool paused)
        {
            UserChanged(UserSelfPauseChanged, userId, paused, u => u.SelfPaused, (u, v) => u.SelfPaused = v);
        }

        public void OnUserPaused(User user)
        {
            OnUserSelfPauseChanged(user.Id, true);
        }

        public void OnUserResumed(User user)
        {
            OnUserSelfPauseChanged(user.Id, false);
        }

        public void OnUserSkillChanged(string userId, int skill)
        {
            UserChanged(UserSkillChanged, userId, skill, u => u.Skill, (u, v) => u.Skill = v);
        }

        /// <summary>
        /// Sets the value on the room's user of that id and on LocalUser when it is that user;
        /// the old value is the first of them.
        /// </summary>
        void UserChanged<T>(EventHandler<UserPropertyChangedEventArgs<T>> handler, string userId, T value, Func<User, T> get, Action<User, T> set)
        {
            // A matching player and LocalUser may be the same object; that object is then set
            // twice to the same value.
            var users = (currentRoom != null ? currentRoom.Players : new List<User>()).Where(u => u.Id == userId)
                .Concat(LocalUser != null && LocalUser.Id == userId ? new[] { LocalUser } : new User[0]).ToList();
            // With no matching user, old is T's default value, such as 0 or false, and the event
            // is still raised.
            var old = users.Count > 0 ? get(users[0]) : default(T);
            // Users are changed in place; no new room is built and no room event fires.
            foreach (var u in users)
                set(u, value);
            handler.SafeInvoke(this, new UserPropertyChangedEventArgs<T>(userId, old, value));
        }

        #endregion
    }
}
