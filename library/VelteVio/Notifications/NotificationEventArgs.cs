/*
 * Event payload that carries a received notification as string key-value pairs.
 */
using System;
using System.Collections.Generic;

namespace VelteVio.Notifications
{
    public class NotificationEventArgs : EventArgs
    {
        public Dictionary<string, string> Notification { get; set; }
    }
}
