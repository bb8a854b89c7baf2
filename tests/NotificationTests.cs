/*
 * Tests NotificationManager wired to stub device service, receiver, local scheduler and two push
 * plugins. The tests check that the token and channel changes reach every plugin and that local
 * notifications are scheduled and cleared. They check that a received payload reaches listeners,
 * and that NotificationData maps its type name. Several steps build managers with a null part to
 * check that calls still return without throwing. xUnit gives every test a new set of stubs and a
 * new manager.
 */
using System;
using System.Collections.Generic;
using Scopa.Stubs;
using VelteVio.Notifications;
using VelteVio.Notifications.Utils;
using Xunit;

namespace Scopa.Tests
{
    public class NotificationTests
    {
        readonly DeviceNotificationService service = new DeviceNotificationService();
        readonly DeviceNotificationReceiver receiver = new DeviceNotificationReceiver();
        readonly DeviceLocalNotifications local = new DeviceLocalNotifications();
        readonly List<IPushNotificationPlugin> plugins = new List<IPushNotificationPlugin> { new PushNotificationPlugin(), new PushNotificationPlugin() };
        readonly NotificationManager manager;

        public NotificationTests()
        {
            manager = new NotificationManager(service, receiver, local, plugins);
        }

        [Fact]
        public void RegisterHandsTokenToPluginsAndUnregisterClearsAll()
        {
            manager.Register();
            Assert.NotNull(manager.Token);
            Assert.Equal(service.Token, manager.Token);
            // Each plugin gets the same token the service handed out on Register.
            Assert.All(plugins, p => Assert.Equal(manager.Token, ((PushNotificationPlugin)p).Token));

            Assert.True(manager.Unregister());
            Assert.Null(manager.Token);
            Assert.Null(service.Token);
            Assert.All(plugins, p => Assert.Null(((PushNotificationPlugin)p).Token));

            // With no service, RegisterPromise yields null, and the next line expects Register not
            // to throw.
            Assert.Null(new NotificationManager(null, receiver, local, plugins).RegisterPromise());
            new NotificationManager(null, receiver, local, plugins).Register();

            // A null plugin list must not stop registering or unregistering with the service.
            var bare = new NotificationManager(service, receiver, local, null);
            Assert.NotNull(bare.RegisterPromise());
            Assert.True(bare.Unregister());
            Assert.Null(service.Token);
        }

        [Fact]
        public void ChannelsReachEveryPlugin()
        {
            manager.SubscribeToChannel("news");
            manager.SubscribeToChannel("events");
            manager.UnsubscribeToChannel("news");

            // Both plugins end up with only the channel that was not later unsubscribed.
            Assert.All(plugins, p => Assert.Equal(new[] { "events" }, ((PushNotificationPlugin)p).Topics));
        }

        [Fact]
        public void LocalNotificationsScheduledAndClearedOrSkippedWithoutOne()
        {
            var when = new DateTime(2030, 1, 1);
            var data = new NotificationData("Scopa", "Your turn", null, "OPEN_APP", "1", null);
            manager.ScheduleLocalNotifications(data, when);
            Assert.Equal(new[] { new KeyValuePair<DateTime, NotificationData>(when, data) }, local.Scheduled);
            manager.ClearLocalNotifications();
            Assert.Empty(local.Scheduled);

            // Without a local scheduler, the next two calls are expected to do nothing and not
            // throw.
            var bare = new NotificationManager(service, receiver, null, plugins);
            bare.ScheduleLocalNotifications(data, when);
            bare.ClearLocalNotifications();
        }

        [Fact]
        public void ReceivedPayloadReachesListenersAndNotification()
        {
            IDictionary<string, string> seen = null;
            // The handler reads Notification, so the payload has to be stored before the event
            // fires.
            manager.OnNotificationReceived += (s, e) => seen = manager.Notification;
            var payload = new Dictionary<string, string> { { "type", "GO_TO" } };

            receiver.Deliver(payload);

            // Assert.Same expects the very dictionary that was delivered, not a copy.
            Assert.Same(payload, seen);
        }

        [Theory]
        [InlineData("GO_TO", NotificationDataType.GO_TO)]
        [InlineData("open_app", NotificationDataType.NONE)]
        [InlineData(null, NotificationDataType.NONE)]
        public void NotificationDataParsesTypeName(string type, NotificationDataType expected)
        {
            // An exact "GO_TO" maps to that member, while lowercase "open_app" and null both give
            // NONE.
            Assert.Equal(expected, new NotificationData("t", "m", "d", type, "id", "c").Type);
        }
    }
}
