/*
 * Hook whose Build method acts on a given notification builder.
 */
namespace Foundation.SystemNotifications
{
    public interface ISystemNotificationAutoBuilder
    {

        void Build(ISystemNotificationBuilder notificationBuilder);

    }
}
