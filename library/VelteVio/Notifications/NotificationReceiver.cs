/*
 * Contracts for a source that raises incoming notifications, and an iOS check for local ones.
 */
namespace VelteVio.Notifications
{
    public interface INotificationReceiver
    {
        event System.EventHandler<NotificationEventArgs> GotNotification;
    }

	public interface INotificationReceiverIOS
	{
		void CheckForLocalIOSNotifications();
	}
}
