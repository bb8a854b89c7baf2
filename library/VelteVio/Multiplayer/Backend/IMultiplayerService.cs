/*
 * Declares the backend contract for a multiplayer session. It covers connecting a user, creating,
 * joining, rejoining and leaving rooms, and sending moves. It also handles friend invites, chat
 * and broadcasts, and drives a match through seats, turns, start, end and rematch. Most calls
 * return a Promise or Promise<T>, while KickPlayer, SyncCurrentRoom and the friend and messaging
 * calls return void or bool directly. Room state is read back through GetCurrentRoom and
 * GetAllRooms.
 */
using VelteVio.Foundation.Async;

namespace VelteVio.Multiplayer.Backend
{
    public interface IMultiplayerService
    {
        Promise Connect(User me);
        Promise Disconnect();

        Promise<Room> CreateRoom(CreateRoomOptions createRoomOptions);
        Promise<Room> JoinRoom(string roomName);

        /// <summary>
        /// The cancellation token is optional and defaults to null.
        /// </summary>
        Promise<Room> JoinRandomRoom(IJoinRandomRoomArgs args, PromiseCancellationToken token = null);

        Promise<Room> RejoinRoom();

        Promise LeaveRoom();

        Promise SendMove(Move move);

        void KickPlayer(string playerId, KickedReason reason);

        Promise<Invite> InvitePlayer(string playerId);
        Promise CancelInvite(string friendId);
        Promise<Room> AcceptInvite(string friendId);
        Promise RefuseInvite(string friendId);

        Room GetCurrentRoom();

        void SyncCurrentRoom();

        System.Collections.Generic.IEnumerable<Room> GetAllRooms();

        bool AddFriends(string[] friendIds);

        bool RemoveFriends(string[] friendIds);

        bool SendPrivateNotification(string friendId, string message);
        bool SendBroadcast(byte[] message);

        void SetChatStatus(ChatStatusCode statusCode);

        /// <summary>
        /// setTimer, like the timeout parameters of SetSeat and SetTurn, is nullable, so a caller
        /// may pass no value.
        /// </summary>
        Promise MakeRoomPublic(int? setTimer);
        bool IsReady { get; }
        bool RoomVisible { get; }
        bool CanStartMatch { get; }

        Promise SetSeat(int seatNumber, Seat seat, int? timeout);

        void UpdateRoomTimer(int time);
        Promise<MatchInitializer> StartMatch(int matchId, MatchInitializer matchInitializer);
        void Rematch();
        Promise EndMatch(int timeout);

        Promise SetTurn(int nextTurn, string nextPlayer, int? timeout);

        Promise UpdateCustomRoomProperties(System.Collections.Generic.IDictionary<string, object> customProperties);

        Promise SetRestartForMatchId(int currentMatchId);
        Promise SetReadyToStart(int flags);
        void SetLastReceivedMoveId(int nextGameActionId);

        Promise UpdateUserName(string name);
        Promise UpdateUserLevel(int level);

        Promise SetUserPaused(bool paused);

        Promise UpdateUserSkill(int skill);
    }
}
