// Stand-in for the WinRT type Windows.UI.Notifications.ToastNotification: a toast's content and the
// tag, group, expiry and bound data the platform keeps with it.
using System;
using Windows.Data.Xml.Dom;

namespace Windows.UI.Notifications
{
    public sealed class ToastNotification
    {
        public ToastNotification(XmlDocument content)
        {
            Content = content ?? throw new ArgumentNullException(nameof(content));
        }

        public XmlDocument Content { get; }

        public string Tag { get; set; }

        public string Group { get; set; }

        public DateTimeOffset? ExpirationTime { get; set; }

        public NotificationData Data { get; set; }
    }
}
