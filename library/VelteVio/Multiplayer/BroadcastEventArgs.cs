/*
 * Event data for a broadcast: a sender string and the raw message bytes, both settable after
 * construction.
 */
using System;
using VelteVio.Foundation.RandomExtensions;
using VelteVio.Foundation;

namespace VelteVio.Multiplayer
{
    public class BroadcastEventArgs : EventArgs
    {
        public BroadcastEventArgs()
        {
        }

        public string Sender { get; set; }

        public byte[] Message { get; set; }
        
        public override string ToString()
        {
            // Message is a byte array, so string.Format prints its type name rather than its
            // contents.
            return string.Format("[BroadcastEventArgs: Sender={0}, Message={1}]", Sender, Message);
        }
   }
}
