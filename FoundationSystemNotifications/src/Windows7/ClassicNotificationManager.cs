/*
 * Shows classic notifications as tray balloon tips through INotifyIcon, and turns a balloon click
 * into an activation event. Showing a notification records it as the current one. A click raises
 * the activation event with that notification's arguments and an empty set of user input.
 * Updating, removing and clearing do nothing, and an update always reports false. Whether the
 * process was launched from a notification is reported as unknown (null). The click handler is
 * attached in the constructor and detached in Dispose.
 */
using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.SystemNotifications.Base;
using NLog;

namespace Foundation.SystemNotifications.Windows7
{
    [ApplicationComponent(Affinity.Priority.Low)]
    [AutoInject(typeof(ISystemNotificationManager))]
    [AutoInject(typeof(IClassicNotificationManager))]
    public sealed class ClassicNotificationManager : SystemNotificationManagerBase, IDisposable
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private readonly INotifyIcon _notifyIcon;
        private IClassicNotification _currentNotification;

        public ClassicNotificationManager(ISystemNotificationFactory notificationFactory, INotifyIcon notifyIcon)
            : base(notificationFactory)
        {
            _notifyIcon = Check.NotNull(notifyIcon, nameof(notifyIcon));

            _notifyIcon.BalloonTipClicked += HandleBalloonTipClicked;
        }

        public override bool? WasCurrentProcessActivatedFromNotification()
        {
            return null;
        }

        public override bool UpdateNotification(ISystemNotification notification, NotificationData data)
        {
            return false;
        }

        public override void RemoveNotification(string tag, string group = null)
        {
        }

        public override void RemoveNotifications(string group)
        {
        }

        public override void ClearNotifications()
        {
        }

        public void Dispose()
        {
            _notifyIcon.BalloonTipClicked -= HandleBalloonTipClicked;
        }

        protected override void ShowNotificationCore(ISystemNotification notification)
        {
            var clssc = (IClassicNotification)notification;

            try
            {
                // A failure to show is logged and not rethrown, so the caller carries on.
                _notifyIcon.ShowBalloonTip(clssc.Timeout, clssc.Title, clssc.Text, clssc.AppLogo);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Cannot show notification");
            }

            // Recorded even when showing failed. Only the most recent notification is tracked, so
            // a click refers to the last one shown.
            _currentNotification = clssc;
        }

        private void HandleBalloonTipClicked(object sender, EventArgs e)
        {
            // A click before any notification was shown throws.
            if (_currentNotification == null)
                throw new InvalidOperationException();

            RaiseOnActivated(new SystemNotificationActivatedEventArgs(_currentNotification.Arguments, Array.Empty<KeyValuePair<string, object>>()));
        }
    }
}
