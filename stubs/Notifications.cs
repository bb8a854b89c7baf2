// Stand-ins for the device's notification services (VelteVio.Notifications), which can't be had here: the push service
// (hands out a device token), the notification receiver (delivers the payloads given to it), the
// local notifications (keep what is scheduled) and a push plugin (keeps its token and topics).
using System;
using System.Collections.Generic;
using VelteVio.Foundation.Async;
using VelteVio.Notifications;
using VelteVio.Notifications.Utils;

namespace Scopa.Stubs
{
    public class DeviceNotificationService : INotificationService
    {
        public string Token { get; private set; }

        public Promise<string> RegisterDevice()
        {
            Token = Guid.NewGuid().ToString("N");
            var source = new PromiseResolutionSource<string>();
            source.Fulfill(Token);
            return source.Promise;
        }

        public bool UnregisterDevice()
        {
            bool registered = Token != null;
            Token = null;
            return registered;
        }
    }

    public class DeviceNotificationReceiver : INotificationReceiver
    {
        public event EventHandler<NotificationEventArgs> GotNotification;

        public void Deliver(Dictionary<string, string> payload)
        {
            var handler = GotNotification;
            if (handler != null) handler(this, new NotificationEventArgs { Notification = payload });
        }
    }

    public class DeviceLocalNotifications : ILocalNotification
    {
        public readonly List<KeyValuePair<DateTime, NotificationData>> Scheduled = new List<KeyValuePair<DateTime, NotificationData>>();

        public void ScheduleLocalNotification(NotificationData notification, DateTime when)
        {
            Scheduled.Add(new KeyValuePair<DateTime, NotificationData>(when, notification));
        }

        public void ClearAllNotifications()
        {
            Scheduled.Clear();
        }
    }

    public class PushNotificationPlugin : IPushNotificationPlugin
    {
        public string Token { get; private set; }
        public readonly HashSet<string> Topics = new HashSet<string>();

        public void Register(string token)
        {
            Token = token;
        }

        public void Unregister()
        {
            Token = null;
        }

        public Promise<string> Subscribe(string topic)
        {
            Topics.Add(topic);
            var source = new PromiseResolutionSource<string>();
            source.Fulfill(topic);
            return source.Promise;
        }

        public void Unsubscribe(string topic)
        {
            Topics.Remove(topic);
        }
    }
}
