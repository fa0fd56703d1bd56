/*
 * Filters incoming wireless notifications to the independent hardware vendor kind and re-raises
 * each one on IhvNotificationArrived through the base class's Emit helper.
 */
using Foundation.Common;
using Foundation.Common.Networking.Wireless.Notification;

namespace Foundation.Networking.Wireless
{
    internal sealed class IhvEvents : WirelessEventsBase, IIhvEvents
    {
        public event ValueEventHandler<IndependentHardwareVendorNotification> IhvNotificationArrived;

        public IhvEvents(IWlanService wlanService) : base(wlanService) { }

        protected override void HandleNotificationArrived(object sender, ValueEventArgs<WlanNotification> e)
        {
            // Other notification types produce null here and are dropped.
            var ihvNotification = e.Value as IndependentHardwareVendorNotification;
            if (ihvNotification != null)
                base.Emit(IhvNotificationArrived, ihvNotification);
        }
    }
}
