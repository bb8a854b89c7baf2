/*
 * Lobby state, adding a typed enumeration of visible rooms.
 */
using System.Collections.Generic;

namespace VelteVio.Multiplayer
{
    public interface IMultiplayerInLobby : IMultiplayerConnectedToMaster
    {
        IEnumerable<T> VisibleRooms<T>() where T : Room;
    }
}
