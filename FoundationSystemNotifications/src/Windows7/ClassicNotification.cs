/*
 * Keeps a fixed snapshot of a classic builder's tag, group, title, text, timeout, arguments and
 * logo, which the classic manager reads to show a balloon tip. Progress updates are accepted and
 * ignored.
 */
using System;
using System.Collections.Generic;
using Foundation.Annotations;

namespace Foundation.SystemNotifications.Windows7
{
    [ApplicationComponent]
    [AutoInject(typeof(ISystemNotification))]
    [AutoInject(typeof(IClassicNotification))]
    internal sealed class ClassicNotification : IClassicNotification
    {
        private readonly ISystemNotificationManager _notificationManager;
        private readonly string _tag;
        private readonly string _group;
        private readonly string _title;
        private readonly string _text;
        private readonly int _timeout;
        private readonly IEnumerable<KeyValuePair<string, string>> _arguments;
        private readonly Uri _appLogo;

        internal ClassicNotification(IClassicNotificationBuilder notificationBuilder)
        {
            Check.NotNull(notificationBuilder, nameof(notificationBuilder));

            _notificationManager = notificationBuilder.NotificationManager;
            _tag = notificationBuilder.Tag;
            _group = notificationBuilder.Group;
            _title = notificationBuilder.Title;
            _text = notificationBuilder.Text;
            _timeout = notificationBuilder.Timeout;
            // Copies the arguments into a new list, so AddArgument calls made on the builder
            // afterwards do not change this notification.
            _arguments = new List<KeyValuePair<string, string>>(notificationBuilder.Arguments);
            // Builds a new Uri from the builder's logo with an empty relative part. A null logo
            // stays null.
            _appLogo = notificationBuilder.AppLogo == null ? null : new Uri(notificationBuilder.AppLogo, string.Empty);
        }

        public string Tag => _tag;

        public string Group => _group;

        public string Title => _title;

        public string Text => _text;

        public int Timeout => _timeout;

        public IEnumerable<KeyValuePair<string, string>> Arguments => _arguments;

        public Uri AppLogo => _appLogo;

        ISystemNotificationManager ISystemNotification.NotificationManager => _notificationManager;

        /// <summary>
        /// Balloon notifications carry no progress bar, so this does nothing.
        /// </summary>
        public void UpdateProgressBar(string status, string title, double? value, string valueString, int sequenceNumber = 0)
        {
        }
    }
}
