/*
 * Registers a low-priority installer whose Install does nothing for classic notifications.
 */
using Foundation.Annotations;
using Foundation.SystemNotifications.Installer;

namespace Foundation.SystemNotifications.Windows7
{
    [ApplicationComponent(Affinity.Priority.Low)]
    [AutoInject(typeof(ISystemNotificationInstaller))]
    internal class ClassicNotificationInstaller : ISystemNotificationInstaller
    {
        public void Install()
        {
        }
    }
}
