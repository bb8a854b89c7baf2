/*
 * Connected state from which a lobby or room can be entered. Each entry call resolves to the
 * handle of the state reached, and rejoining takes the last move id.
 */
using VelteVio.Foundation.Async;

namespace VelteVio.Multiplayer
{
	public interface IMultiplayerConnectedToMaster : IMultiplayerConnected
    {
		Promise<IMultiplayerInLobby> JoinLobby (string lobby);
		Promise<IMultiplayerInRoom> CreateRoom (CreateRoomOptions roomOptions);
        Promise<IMultiplayerInRoom> JoinRoom(string roomId, int seatNumber);

        Promise<IMultiplayerInRoom> JoinRandomRoom(IJoinRandomRoomArgs joinRandomRoomArgs,
            PromiseCancellationToken cancel = null);

        Promise<IMultiplayerInRoom> RejoinRoom(int lastMoveId);
    }
}
