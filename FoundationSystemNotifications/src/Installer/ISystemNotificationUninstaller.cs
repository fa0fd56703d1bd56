/*
 * Public contract with a single parameterless Uninstall step that returns nothing.
 */
namespace Foundation.SystemNotifications.Installer
{
    public interface ISystemNotificationUninstaller
    {
        void Uninstall();
    }
}
