// Stand-in for the WinRT enum Windows.UI.Notifications.NotificationUpdateResult.
namespace Windows.UI.Notifications
{
    public enum NotificationUpdateResult
    {
        Succeeded = 0,
        Failed = 1,
        NotificationNotFound = 2,
    }
}
