/*
 * Contract to schedule a notification at a given time or to clear all scheduled ones.
 */
using System;
using VelteVio.Notifications.Utils;

namespace VelteVio.Notifications
{
    public interface ILocalNotification
	{
        void ScheduleLocalNotification(NotificationData notification, DateTime when);
		void ClearAllNotifications();
	}

}
