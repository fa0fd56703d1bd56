// Stand-in for Microsoft.Toolkit.Uwp.Notifications.ToastNotificationHistoryCompat: the toasts this
// process has shown and not yet removed.
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Notifications;

namespace Microsoft.Toolkit.Uwp.Notifications
{
    public sealed class ToastNotificationHistoryCompat
    {
        private readonly List<ToastNotification> _toasts = new List<ToastNotification>();
        private readonly object _lock = new object();

        internal ToastNotificationHistoryCompat()
        {
        }

        public IReadOnlyList<ToastNotification> GetHistory()
        {
            lock (_lock)
            {
                RemoveExpired();
                return _toasts.ToArray();
            }
        }

        public void Remove(string tag)
        {
            lock (_lock)
            {
                _toasts.RemoveAll(t => t.Tag == tag && string.IsNullOrEmpty(t.Group));
            }
        }

        public void Remove(string tag, string group)
        {
            lock (_lock)
            {
                _toasts.RemoveAll(t => t.Tag == tag && t.Group == group);
            }
        }

        public void RemoveGroup(string group)
        {
            lock (_lock)
            {
                _toasts.RemoveAll(t => t.Group == group);
            }
        }

        public void Clear()
        {
            lock (_lock)
            {
                _toasts.Clear();
            }
        }

        /// <summary>
        /// A toast with the tag and group of one already shown replaces it.
        /// </summary>
        internal void Add(ToastNotification toast)
        {
            lock (_lock)
            {
                if (toast.Tag != null)
                {
                    _toasts.RemoveAll(t => t.Tag == toast.Tag && t.Group == toast.Group);
                }

                _toasts.Add(toast);
            }
        }

        /// <summary>
        /// Applies the values to the shown toast's data; data with a sequence number older than the
        /// applied one is dropped, as the platform does, and 0 always applies.
        /// </summary>
        internal NotificationUpdateResult Update(NotificationData data, string tag, string group)
        {
            lock (_lock)
            {
                RemoveExpired();
                var toast = _toasts.FirstOrDefault(t => t.Tag == tag && (group == null ? string.IsNullOrEmpty(t.Group) : t.Group == group));
                if (toast == null)
                {
                    return NotificationUpdateResult.NotificationNotFound;
                }

                if (toast.Data == null)
                {
                    toast.Data = new NotificationData(data.Values) { SequenceNumber = data.SequenceNumber };
                    return NotificationUpdateResult.Succeeded;
                }

                if (data.SequenceNumber == 0 || data.SequenceNumber > toast.Data.SequenceNumber)
                {
                    foreach (var value in data.Values)
                    {
                        toast.Data.Values[value.Key] = value.Value;
                    }

                    toast.Data.SequenceNumber = data.SequenceNumber;
                }

                return NotificationUpdateResult.Succeeded;
            }
        }

        private void RemoveExpired()
        {
            var now = DateTimeOffset.Now;
            _toasts.RemoveAll(t => t.ExpirationTime.HasValue && t.ExpirationTime.Value <= now);
        }
    }
}
