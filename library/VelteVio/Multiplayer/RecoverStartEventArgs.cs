/*
 * Announces a connection recovery by saying which steps will run: reconnect, lobby rejoin and room
 * rejoin.
 */
using System;

namespace VelteVio.Multiplayer
{
    public class RecoverStartEventArgs : EventArgs
    {
        public bool WillReconnect { get; set; }
        public bool WillRejoinLobby { get; set; }
        public bool WillRejoinRoom { get; set; }
        /// <summary>
        /// Settable, so a handler receiving these args can set it.
        /// </summary>
        public bool AbortRecover { get; set; }

        public override string ToString()
        {
            return string.Format("[RecoverStartEventArgs: WillReconnect={0}, WillRejoinLobby={1}, WillRejoinRoom={2}, AbortRecover={3}]",
                WillReconnect, WillRejoinLobby, WillRejoinRoom, AbortRecover);
        }
    }
}
