// Stand-in for Microsoft.Toolkit.Uwp.Notifications.ToastNotifierCompat: shows toasts into the
// in-process history and updates their bound data by tag and group.
using Windows.UI.Notifications;

namespace Microsoft.Toolkit.Uwp.Notifications
{
    public sealed class ToastNotifierCompat
    {
        private readonly ToastNotificationHistoryCompat _history;

        internal ToastNotifierCompat(ToastNotificationHistoryCompat history)
        {
            _history = history;
        }

        public void Show(ToastNotification notification)
        {
            _history.Add(notification);
        }

        public NotificationUpdateResult Update(NotificationData data, string tag)
        {
            return _history.Update(data, tag, null);
        }

        public NotificationUpdateResult Update(NotificationData data, string tag, string group)
        {
            return _history.Update(data, tag, group);
        }
    }
}
