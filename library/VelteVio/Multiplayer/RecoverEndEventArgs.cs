/*
 * Reports the outcome of a connection recovery as three flags: reconnecting, rejoining the lobby
 * and rejoining the room.
 */
using System;

namespace VelteVio.Multiplayer
{
    public class RecoverEndEventArgs : EventArgs
    {
        public bool DidReconnect { get; set; }
        public bool DidRejoinLobby { get; set; }
        public bool DidRejoinRoom { get; set; }

        public override string ToString() {
            return string.Format("[RecoverEndEventArgs: DidReconnect={0}, DidRejoinLobby={1}, DidRejoinRoom={2}]", DidReconnect, DidRejoinLobby, DidRejoinRoom);
        }
    }
}
