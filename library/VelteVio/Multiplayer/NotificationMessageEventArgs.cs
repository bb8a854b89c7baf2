/*
 * Event data for a text notification, holding the sender and message strings, both settable after
 * construction and printed by ToString.
 */
using System;
using VelteVio.Foundation.RandomExtensions;
using VelteVio.Foundation;

namespace VelteVio.Multiplayer
{
    public class NotificationMessageEventArgs : EventArgs
    {
        public NotificationMessageEventArgs()
        {
        }

        public string Sender { get; set; }

        public string Message { get; set; }

        public override string ToString()
        {
            return string.Format("[NotificationMessageEventArgs: Sender={0}, Message={1}]", Sender, Message);
        }
    }
}
