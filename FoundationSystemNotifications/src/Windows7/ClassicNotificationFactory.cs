/*
 * Creates classic builders bound to a manager and this factory, and turns a finished builder into
 * a ClassicNotification.
 */
using Foundation.Annotations;

namespace Foundation.SystemNotifications.Windows7
{
    [ApplicationComponent]
    [AutoInject(typeof(ISystemNotificationFactory))]
    public class ClassicNotificationFactory : ISystemNotificationFactory
    {
        public ISystemNotificationBuilder CreateNotificationBuilder(ISystemNotificationManager notificationManager)
        {
            Check.NotNull(notificationManager, nameof(notificationManager));

            return new ClassicNotificationBuilder(notificationManager, this);
        }

        public ISystemNotification CreateNotification(ISystemNotificationBuilder notificationBuilder)
        {
            Check.NotNull(notificationBuilder, nameof(notificationBuilder));

            // The builder must implement IClassicNotificationBuilder, or the cast throws
            // InvalidCastException.
            return new ClassicNotification((IClassicNotificationBuilder)notificationBuilder);
        }
    }
}
