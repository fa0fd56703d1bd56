#region

using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Networking.Wireless.Notification;

#endregion

namespace Foundation.Networking.Wireless
{
    /// <summary>
    /// Handles all events related to Wi-Fi Direct (peer-to-peer) networks.
    /// </summary>
    internal sealed class WiFiDirectEvents : WirelessEventsBase, IWiFiDirectEvents
    {
        #region IWiFiDirect Members

        /// <summary>
        /// Occurs when a Wi-Fi direct event is received.
        /// </summary>
        public event ValueEventHandler<WiFiDirectNotification> WiFiDirectNotificationArrived;

        #endregion

        /// <summary>
        /// Construction subscribes to the service and enables it, and disposing the instance is
        /// what disables and unsubscribes it.
        /// </summary>
        public WiFiDirectEvents([NotNull] IWlanService wlanService)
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
            // Notifications of any other type are ignored without error, because every subscriber
            // to the service receives all of them.
            var notification = e.Value as WiFiDirectNotification;
            if (notification != null)
            {
                Emit(WiFiDirectNotificationArrived, notification);
            }
        }
    }
}
