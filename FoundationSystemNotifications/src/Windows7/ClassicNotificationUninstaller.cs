/*
 * Registers a low-priority uninstaller whose Uninstall does nothing for classic notifications.
 */
using Foundation.Annotations;
using Foundation.SystemNotifications.Installer;

namespace Foundation.SystemNotifications.Windows7
{
    [ApplicationComponent(Affinity.Priority.Low)]
    [AutoInject(typeof(ISystemNotificationUninstaller))]
    public class ClassicNotificationUninstaller : ISystemNotificationUninstaller
    {
        public void Uninstall()
        {
        }
    }
}
