/*
 * Contract for a push backend that takes the device token and joins or leaves topic subscriptions.
 */
using VelteVio.Foundation.Async;

namespace VelteVio.Notifications
{
    public interface IPushNotificationPlugin
    {
        void Register(string token);
        void Unregister();

        Promise<string> Subscribe(string topic);
        void Unsubscribe(string topic);
    }
}
