/*
 * Contract to register the device, delivering a string asynchronously, or to unregister it.
 */
using VelteVio.Foundation.Async;

namespace VelteVio.Notifications
{
    public interface INotificationService
    {
        Promise<string> RegisterDevice();

        bool UnregisterDevice();
    }
}
