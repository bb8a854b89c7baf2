/*
 * Central set of multiplayer events for connection recovery, chat and broadcast, room membership,
 * moves, timeouts, kicks, room state, the match lifecycle and per-user property changes. Value
 * changes use ValueChangedEventArgs and single payloads use SingleEventArgs. User property changes
 * use UserPropertyChangedEventArgs typed by the property's value type. IMultiplayerInRoom marks
 * its own copies of many of these events obsolete and points callers here.
 */
using System;
using VelteVio.Foundation;

namespace VelteVio.Multiplayer
{
    public interface IMultiplayerEvents
    {
        event EventHandler<ChatOnlineStatusEventArgs> FriendOnlineStatusChanged;

        /// <summary>
        /// Its args report whether reconnect, lobby rejoin and room rejoin will be attempted, and
        /// carry a settable AbortRecover flag.
        /// </summary>
        event EventHandler<RecoverStartEventArgs> ConnectionRecoveryStarted;

        /// <summary>
        /// Its args report whether reconnect, lobby rejoin and room rejoin happened.
        /// </summary>
        event EventHandler<RecoverEndEventArgs> ConnectionRecoveryEnded;

        event EventHandler<NotificationMessageEventArgs> PrivateNotificationReceived;

        event EventHandler<BroadcastEventArgs> BroadcastReceived;

        event EventHandler ConnectionStolen;

        /// <summary>
        /// The int payload matches the new room count passed to the listener's OnRoomListUpdated.
        /// </summary>
        event EventHandler<SingleEventArgs<int>> RoomListUpdated;

        event EventHandler<SingleEventArgs<User>> UserJoinedRoom;

        event EventHandler<SingleEventArgs<User>> UserLeftRoom;

        event EventHandler<SingleEventArgs<Move>> MoveReceived;

        event EventHandler<SingleEventArgs<int>> UserTimedOut;

        event EventHandler<SingleEventArgs<KickedReason>> KickedFromRoom;

        event EventHandler<ValueChangedEventArgs<int>> NumberOfPlayersChanged;

        event EventHandler<ValueChangedEventArgs<int>> CurrentTurnChanged;

        event EventHandler<ValueChangedEventArgs<int>> TurnTimerChanged;

        event EventHandler<ValueChangedEventArgs<RoomState>> RoomStateChanged;

        event EventHandler<SingleEventArgs<MatchInitializer>> MatchStarted;

        event EventHandler MatchOver;

        event EventHandler Rematch;

        event EventHandler<ValueChangedEventArgs<Seat[]>> MatchOrderChanged;


        event EventHandler<ValueChangedEventArgs<bool>> VisibilityChanged;

        event EventHandler<ValueChangedEventArgs<int>> RoomSkillChanged;

        event EventHandler<RoomPropertiesChangedEventArgs> CustomRoomPropertiesChanged;

        event EventHandler<UserPropertyChangedEventArgs<string>> UserNameChanged;

        event EventHandler<UserPropertyChangedEventArgs<int>> UserLevelChanged;

        event EventHandler<UserPropertyChangedEventArgs<int>> UserReadyToStartChanged;

        event EventHandler<UserPropertyChangedEventArgs<int>> UserRestartForMatchIdChanged;

        event EventHandler<UserPropertyChangedEventArgs<bool>> UserSelfPauseChanged;

        event EventHandler<UserPropertyChangedEventArgs<int>> UserSkillChanged;
    }
}
