/*
 * Event data reporting a friend's chat status; both values are set once in the constructor and can
 * only be read afterwards.
 */
using System;
using VelteVio.Foundation.RandomExtensions;
using VelteVio.Foundation;

namespace VelteVio.Multiplayer
{
    public class ChatOnlineStatusEventArgs : EventArgs
    {
        public ChatOnlineStatusEventArgs(string friend, ChatStatusCode status)
        {
            // The friend string is stored as given, so a null argument stays null.
            Friend = friend;
            Status = status;
        }

        public string Friend { get; private set; }
        public ChatStatusCode Status { get; private set; }
        
        public override string ToString()
        {
            return string.Format("[ChatOnlineStatusEventArgs: Friend={0}, Status={1}]", Friend, Status);
        }
    }
}
