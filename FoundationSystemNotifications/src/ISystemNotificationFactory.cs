/*
 * Creates a builder bound to a given manager, then turns a finished builder into a notification.
 */
namespace Foundation.SystemNotifications
{
    public interface ISystemNotificationFactory
    {

        ISystemNotificationBuilder CreateNotificationBuilder(ISystemNotificationManager notificationManager);
        ISystemNotification CreateNotification(ISystemNotificationBuilder notificationBuilder);
    }
}
