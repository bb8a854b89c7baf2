/*
 * Drives a multiplayer backend service and tracks where the client stands. Each operation here
 * forwards to the service. In the continuation of the service's promise it updates local data
 * (LocalUser, currentRoom, incomingInvite) and calls GoTo. It then hands back this object, typed
 * as the state just reached. After construction, GoTo is the single place here that moves the six
 * MultiplayerState flags, which keeps them in step with the where field. Restart chains its steps
 * so the room is left before the disconnect, and local data is cleared only after both.
 */
using System;
using System.Collections.Generic;
using VelteVio.Foundation;
using VelteVio.Foundation.Async;
using VelteVio.Multiplayer.Backend;

namespace VelteVio.Multiplayer
{
    /// <summary>
    /// The multiplayer client: it drives an IMultiplayerService and turns the service's callbacks
    /// into state changes and events. It is itself each of its states (see Where), so every state
    /// hands back this object. Split by subject: this file holds the states, the connection and
    /// the events; MultiplayerManager.Room.cs rooms, moves and matches;
    /// MultiplayerManager.Social.cs invites, friends, messages, lobby and connection recovery.
    /// </summary>
    public partial class MultiplayerManager : IMultiplayer, IMultiplayerEvents, IMultiplayerServiceListener,
        IMultiplayerDisconnected, IMultiplayerInLobby, IMultiplayerInRoom, IMultiplayerInvited
    {
        /// <summary>
        /// Where the client is; Connected holds in all but Disconnected, ConnectedToMaster in
        /// Master and Lobby.
        /// </summary>
        enum Where { Disconnected, Master, Lobby, Room, Invited }

        /// <summary>
        /// Collaborators: the service does the backend work. The other four get defaults in the
        /// constructor when omitted, so only service must be given.
        /// </summary>
        readonly IMultiplayerService service;
        readonly IMultiplayerConfig config;
        readonly IRoomFactory roomFactory;
        readonly IBotFactory botFactory;
        readonly IPromiseTimer timer;

        /// <summary>
        /// One flag object per state view, each built with this manager. GoTo decides which hold.
        /// Disconnected holds alone. Room and Invited each hold together with Connected. Lobby
        /// holds with both Connected and ConnectedToMaster.
        /// </summary>
        readonly MultiplayerState<IMultiplayerDisconnected> disconnected;
        readonly MultiplayerState<IMultiplayerConnected> connected;
        readonly MultiplayerState<IMultiplayerConnectedToMaster> connectedToMaster;
        readonly MultiplayerState<IMultiplayerInvited> inviteIncoming;
        readonly MultiplayerState<IMultiplayerInLobby> inLobby;
        readonly MultiplayerState<IMultiplayerInRoom> inRoom;

        /// <summary>
        /// The flags above as one value. After startup only GoTo writes it, and Restart reads it to
        /// skip the disconnect when the client is already disconnected.
        /// </summary>
        Where where = Where.Disconnected;

        /// <summary>
        /// The service calls back this client; make it with a LazyMultiplayerServiceListener
        /// when the service must exist first. The timer times invites, recovery delays and turns.
        /// </summary>
        public MultiplayerManager(IMultiplayerService service, IMultiplayerConfig config = null,
            IRoomFactory roomFactory = null, IBotFactory botFactory = null, IPromiseTimer timer = null)
        {
            this.timer = timer ?? new PromiseTimer();
            this.service = service;
            this.config = config ?? new MultiplayerManagerConfig();
            this.roomFactory = roomFactory ?? new RoomFactory();
            this.botFactory = botFactory ?? new DefaultBotFactory();
            // Every state is built after the dependencies, with this as its object, so entering
            // any state hands back the manager itself.
            disconnected = new MultiplayerState<IMultiplayerDisconnected>(this);
            connected = new MultiplayerState<IMultiplayerConnected>(this);
            connectedToMaster = new MultiplayerState<IMultiplayerConnectedToMaster>(this);
            inviteIncoming = new MultiplayerState<IMultiplayerInvited>(this);
            inLobby = new MultiplayerState<IMultiplayerInLobby>(this);
            inRoom = new MultiplayerState<IMultiplayerInRoom>(this);
            // The client starts in Disconnected by setting its flag directly rather than through
            // GoTo. Since where already starts at Disconnected, the two agree.
            disconnected.Now = true;
        }

        #region IMultiplayer

        public IMultiplayerState<IMultiplayerDisconnected> Disconnected { get { return disconnected; } }
        public IMultiplayerState<IMultiplayerConnected> Connected { get { return connected; } }
        public IMultiplayerState<IMultiplayerConnectedToMaster> ConnectedToMaster { get { return connectedToMaster; } }
        public IMultiplayerState<IMultiplayerInvited> InviteIncoming { get { return inviteIncoming; } }
        public IMultiplayerState<IMultiplayerInLobby> InLobby { get { return inLobby; } }
        public IMultiplayerState<IMultiplayerInRoom> InRoom { get { return inRoom; } }
        public IMultiplayerEvents Events { get { return this; } }

        /// <summary>
        /// Leaves the room for good (no rejoin), disconnects and forgets the room's moves.
        /// </summary>
        public Promise<IMultiplayerDisconnected> Restart()
        {
            // With no tracked room there is nothing to leave, so a fulfilled promise keeps the
            // chain going. The next step likewise skips Disconnect when where is already
            // Disconnected.
            var leaving = currentRoom != null ? service.LeaveRoom() : Promise.Fulfilled();
            return leaving
                .Then(() => where != Where.Disconnected ? service.Disconnect() : Promise.Fulfilled())
                .Then<IMultiplayerDisconnected>(() =>
                {
                    // Local data is cleared only after both the leave step and the disconnect step
                    // have fulfilled.
                    ResetMoves(0);
                    currentRoom = null;
                    incomingInvite = null;
                    GoTo(Where.Disconnected);
                    return Fulfilled<IMultiplayerDisconnected>(this);
                });
        }

        #endregion

        #region Connection

        public User LocalUser { get; private set; }

        public Promise<IMultiplayerConnectedToMaster> Connect(User user)
        {
            // LocalUser is set only once the service has connected. GoTo(Master) then clears
            // Disconnected and makes Connected and ConnectedToMaster hold.
            return service.Connect(user).Then<IMultiplayerConnectedToMaster>(() =>
            {
                LocalUser = user;
                GoTo(Where.Master);
                return Fulfilled<IMultiplayerConnectedToMaster>(this);
            });
        }

        /// <summary>
        /// The server keeps this client's seat, so it can come back with RejoinRoom.
        /// </summary>
        public Promise<IMultiplayerDisconnected> Disconnect()
        {
            // Unlike Restart, this calls neither LeaveRoom nor ResetMoves. It only drops the local
            // room and invite references and goes to Disconnected.
            return service.Disconnect().Then<IMultiplayerDisconnected>(() =>
            {
                currentRoom = null;
                incomingInvite = null;
                GoTo(Where.Disconnected);
                return Fulfilled<IMultiplayerDisconnected>(this);
            });
        }

        /// <summary>
        /// These methods pass straight through to the service. Nothing local changes here,
        /// LocalUser included.
        /// </summary>
        public Promise UpdateUserName(string name)
        {
            return service.UpdateUserName(name);
        }

        public Promise UpdateUserLevel(int level)
        {
            return service.UpdateUserLevel(level);
        }

        public Promise SetUserPaused(bool paused)
        {
            return service.SetUserPaused(paused);
        }

        public Promise UpdateUserSkill(int skill)
        {
            return service.UpdateUserSkill(skill);
        }

        /// <summary>
        /// Each read gives an already fulfilled promise.
        /// </summary>
        public Promise ReadyState { get { return Promise.Fulfilled(); } }

        #endregion

        #region States

        /// <summary>
        /// Leaves the states that do not hold at w before entering those that do, so a handler
        /// of an entered state never sees a left one still holding.
        /// </summary>
        void GoTo(Where w)
        {
            where = w;
            // Master and Lobby both count as connected to master. Every value except Disconnected
            // counts as connected.
            bool isConnected = w != Where.Disconnected, master = w == Where.Master || w == Where.Lobby;
            // Leave pass, innermost state first. The form x &= cond turns a holding flag off when
            // cond is false and never turns one on. Example, from Room to Master: inRoom goes off
            // here, connected stays on, and nothing else changes.
            inRoom.Now &= w == Where.Room;
            inviteIncoming.Now &= w == Where.Invited;
            inLobby.Now &= w == Where.Lobby;
            connectedToMaster.Now &= master;
            connected.Now &= isConnected;
            // Enter pass, outermost state first. Disconnected is switched between the two passes.
            // Leaving Disconnected therefore clears it before connected is set, and entering
            // Disconnected comes after connected was cleared above. Example, from Room to Master:
            // connectedToMaster goes on two lines below.
            disconnected.Now = !isConnected;
            connected.Now = isConnected;
            connectedToMaster.Now = master;
            inLobby.Now = w == Where.Lobby;
            inviteIncoming.Now = w == Where.Invited;
            inRoom.Now = w == Where.Room;
        }

        /// <summary>
        /// Builds an already fulfilled typed promise through a resolution source, because the
        /// continuations above must return a Promise&lt;T&gt;.
        /// </summary>
        static Promise<T> Fulfilled<T>(T value)
        {
            var source = new PromiseResolutionSource<T>();
            source.Fulfill(value);
            return source.Promise;
        }

        #endregion

        #region IMultiplayerEvents

        public event EventHandler<ChatOnlineStatusEventArgs> FriendOnlineStatusChanged;
        public event EventHandler<RecoverStartEventArgs> ConnectionRecoveryStarted;
        public event EventHandler<RecoverEndEventArgs> ConnectionRecoveryEnded;
        public event EventHandler<NotificationMessageEventArgs> PrivateNotificationReceived;
        public event EventHandler<BroadcastEventArgs> BroadcastReceived;
        public event EventHandler ConnectionStolen;
        public event EventHandler<SingleEventArgs<int>> RoomListUpdated;
        public event EventHandler<SingleEventArgs<User>> UserJoinedRoom;
        public event EventHandler<SingleEventArgs<User>> UserLeftRoom;
        public event EventHandler<SingleEventArgs<Move>> MoveReceived;
        public event EventHandler<SingleEventArgs<int>> UserTimedOut;
        public event EventHandler<SingleEventArgs<KickedReason>> KickedFromRoom;
        public event EventHandler<ValueChangedEventArgs<int>> NumberOfPlayersChanged;
        public event EventHandler<ValueChangedEventArgs<int>> CurrentTurnChanged;
        public event EventHandler<ValueChangedEventArgs<int>> TurnTimerChanged;
        public event EventHandler<ValueChangedEventArgs<RoomState>> RoomStateChanged;
        public event EventHandler<SingleEventArgs<MatchInitializer>> MatchStarted;
        public event EventHandler MatchOver;
        public event EventHandler Rematch;
        public event EventHandler<ValueChangedEventArgs<Seat[]>> MatchOrderChanged;
        public event EventHandler<ValueChangedEventArgs<bool>> VisibilityChanged;
        public event EventHandler<ValueChangedEventArgs<int>> RoomSkillChanged;
        public event EventHandler<RoomPropertiesChangedEventArgs> CustomRoomPropertiesChanged;
        public event EventHandler<UserPropertyChangedEventArgs<string>> UserNameChanged;
        public event EventHandler<UserPropertyChangedEventArgs<int>> UserLevelChanged;
        public event EventHandler<UserPropertyChangedEventArgs<int>> UserReadyToStartChanged;
        public event EventHandler<UserPropertyChangedEventArgs<int>> UserRestartForMatchIdChanged;
        public event EventHandler<UserPropertyChangedEventArgs<bool>> UserSelfPauseChanged;
        public event EventHandler<UserPropertyChangedEventArgs<int>> UserSkillChanged;

        #endregion
    }
}
