/*
 * Internal enumeration with None alongside the Classic and Win10Toast notification kinds.
 */
namespace Foundation.SystemNotifications
{
    internal enum SystemNotificationVersion
    {
        None,
        Classic,
        Win10Toast
    }
}
