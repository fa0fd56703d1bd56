#region

using System;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Networking.Wireless.Notification;
using Foundation.Common.Networking.Wireless.Notification.OneX;

#endregion

namespace Foundation.Networking.Wireless
{
    /// <summary>
    /// Handles all event related to 802.1x enabled networks.
    /// </summary>
    internal sealed class OneXEvents : WirelessEventsBase, IOneXEvents
    {
        /// <summary>
        /// Occurs when authentication is restarted.
        /// </summary>
        public event ValueEventHandler<AuthenticationRestartedNotification> AuthenticationRestarted;

        /// <summary>
        /// Occurs when the status of authentication changes.
        /// </summary>
        public event ValueEventHandler<StatusChangedNotification> StatusChanged;

        /// <summary>
        /// The base constructor subscribes to the service and enables it, so notifications can
        /// arrive as soon as construction completes.
        /// </summary>
        public OneXEvents([NotNull] IWlanService wlanService)
            : base(wlanService)
        {
        }

        /// <summary>
        /// Handles the notification arrived event.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">The <see cref="ValueEventArgs{TData}"/> instance containing the event data.</param>
        protected override void HandleNotificationArrived(object sender, ValueEventArgs<WlanNotification> e)
        {
            // Every notification from the shared service reaches this handler, so anything that is
            // not a OneX notification is ignored without error.
            var oneXNotification = e.Value as OneXNotification;
            if (oneXNotification != null)
            {
                // Each subtype is tested in turn, and the first match emits its event and returns,
                // so one notification raises at most one event.
                var authenticationRestarted = oneXNotification as AuthenticationRestartedNotification;
                if (authenticationRestarted != null)
                {
                    Emit(AuthenticationRestarted, authenticationRestarted);
                    return;
                }

                var statusChangedNotification = oneXNotification as StatusChangedNotification;
                if (statusChangedNotification != null)
                {
                    Emit(StatusChanged, statusChangedNotification);
                    return;
                }

                // A OneX notification that matches neither subtype throws on the service's
                // notification path instead of being dropped silently.
                throw new NotImplementedException(string.Format("Unable to handle {0}.", oneXNotification));
            }
        }
    }
}
