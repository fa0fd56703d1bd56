/*
 * Internal contract with a single parameterless Install step that returns nothing.
 */
namespace Foundation.SystemNotifications.Installer
{
    internal interface ISystemNotificationInstaller
    {
        void Install();
    }
}
