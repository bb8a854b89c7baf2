/*
 * Coordinates push and local notifications by passing work to injected collaborators. A native
 * service registers the device and yields a token, each push plugin is then handed that token and
 * any channel subscriptions, and a local scheduler handles timed alerts. The constructor attaches
 * to the receiver's GotNotification event, so each incoming payload is stored in Notification and
 * then passed on through OnNotificationReceived. Token is set when the native registration promise
 * resolves and is cleared at the start of Unregister.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelteVio.Notifications.Utils;
using VelteVio.Foundation.Async;

namespace VelteVio.Notifications
{
    public interface INotificationManager
    {
        IDictionary<string, string> Notification { get; set; }
        string Token { get; }
        event EventHandler<NotificationEventArgs> OnNotificationReceived;

        void Register();
        Promise RegisterPromise();
        bool Unregister();
        void SubscribeToChannel(string channelID);
        void UnsubscribeToChannel(string channelID);
        void ScheduleLocalNotifications(NotificationData notification, DateTime when);
        void ClearLocalNotifications();
    }

    public class NotificationManager : INotificationManager
    {
        
        public IDictionary<string, string> Notification { get; set; }
        public string Token { get; private set; }

        #region events

        public event EventHandler<NotificationEventArgs> OnNotificationReceived;
        private readonly List<IPushNotificationPlugin> plugins;

        #endregion

        #region service

        private readonly INotificationService native;

        #endregion

        #region receivers

        private readonly INotificationReceiver receiver;
        private readonly ILocalNotification localNotification;

        #endregion

        public NotificationManager(
            INotificationService native, 
            INotificationReceiver receiver,
            ILocalNotification localNotification,
            List<IPushNotificationPlugin> plugins)
        {

            System.Console.WriteLine("NotificationManager Constructor CALLED");
            this.native = native;
            this.plugins = plugins;
            this.localNotification = localNotification;

            this.receiver = receiver;
            // Attaching in the constructor means only notifications raised after construction
            // reach GotNotification.
            receiver.GotNotification += GotNotification;
        }

        private void GotNotification(object sender, NotificationEventArgs e)
        {
            // The payload is stored before listeners run, so a handler that reads Notification
            // sees the same dictionary as e.Notification.
            Notification = e.Notification;
            // An event with no subscribers is null, and invoking it would throw a
            // NullReferenceException.
            if (OnNotificationReceived != null)
            {
                // The manager, not the receiver, is passed as sender.
                OnNotificationReceived(this, e);
            }
        }


        public void Register()
        {
            // This continuation chains on the one that assigns Token, so plugins receive the token
            // only after it has been stored. Without a service there is no promise and nothing to do.
            RegisterPromise()?.Then(() =>
            {
                foreach (var plugin in plugins)
                {
                    plugin.Register(Token);
                }
            });
        }


        /// <summary>
        /// Register a specific notification service.
        /// </summary>
        public Promise RegisterPromise()
        {
            if (native == null)
            {
                System.Console.WriteLine("INotificationService is NULL in NotificationManager.Register()");
                // Callers get null rather than a promise, so they must check for it, as Register
                // does with the null-conditional call.
                return null;
            }
            // Token keeps its earlier value, null at first, until the native service resolves the
            // promise.
            return native.RegisterDevice().Then((string t) => {
                Token = t;
                System.Console.WriteLine("RECEIVED TOKEN IN NotificationManager: " + t);
            });
        }

        /// <summary>
        /// Unregister from push notifications.
        /// </summary>
        public bool Unregister()
        {
            if (native == null)
            {
                return false;
            }

            // Token is cleared before the plugins and the native service are told, so it stays
            // null even when UnregisterDevice returns false.
            Token = null;

            if (plugins != null)
                foreach (var plugin in plugins)
                {
                    plugin.Unregister();
                }

            // The return value is whatever the native service reports; false here can also mean no
            // service was supplied.
            return native.UnregisterDevice();
        }

        public void SubscribeToChannel(string channelID)
        {
            if (plugins == null) return;
            foreach (var plugin in plugins)
            {
                // The promise each plugin returns is discarded, so subscription results and
                // failures are not observed here.
                plugin.Subscribe(channelID);
            }
        }

        public void UnsubscribeToChannel(string channelID)
        {
            if (plugins == null) return;
            foreach (var plugin in plugins)
            {
                plugin.Unsubscribe(channelID);
            }
        }

        public void ScheduleLocalNotifications(NotificationData notification, DateTime when)
        {
            // Without a scheduler the request is dropped silently.
            if (localNotification == null) return;
            localNotification.ScheduleLocalNotification(notification, when);
        }

        public void ClearLocalNotifications()
        {
            if (localNotification == null) return;
            localNotification.ClearAllNotifications();
        }
    }
}
