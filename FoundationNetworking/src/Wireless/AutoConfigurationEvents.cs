using Foundation.Common;
using Foundation.Common.Networking.Wireless.Notification;
using Foundation.Common.Networking.Wireless.Notification.AutoConfiguration;

namespace Foundation.Networking.Wireless
{
    /// <summary>
    /// Narrows the WLAN notifications delivered through WirelessEventsBase to the typed
    /// ConnectionCompleted event, which carries the notification itself.
    /// </summary>
    internal sealed class AutoConfigurationEvents : WirelessEventsBase, IAutoConfigurationEvents
    {
        public event ValueEventHandler<ConnectionCompletedNotification> ConnectionCompleted;

        public AutoConfigurationEvents(IWlanService wlanService) : base(wlanService) { }

        /// <summary>
        /// Only completed connections raise an event; other notifications are ignored.
        /// </summary>
        protected override void HandleNotificationArrived(object sender, ValueEventArgs<WlanNotification> e)
        {
            if (e.Value is ConnectionCompletedNotification connectionCompleted)
                Emit(ConnectionCompleted, connectionCompleted);
        }
    }
}
