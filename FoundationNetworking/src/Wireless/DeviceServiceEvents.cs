/*
 * Filters notifications passed to the overridden handler down to DeviceServiceNotification
 * instances and forwards them through the base class's Emit to DeviceServiceNotificationArrived
 * subscribers.
 */
using Foundation.Common;
using Foundation.Common.Networking.Wireless.Notification;

namespace Foundation.Networking.Wireless
{
    internal sealed class DeviceServiceEvents : WirelessEventsBase, IDeviceServiceEvents
    {
        public event ValueEventHandler<DeviceServiceNotification> DeviceServiceNotificationArrived;

        public DeviceServiceEvents(IWlanService wlanService) : base(wlanService) { }

        protected override void HandleNotificationArrived(object sender, ValueEventArgs<WlanNotification> e)
        {
            // Any other notification type yields null from the as-cast and is ignored without
            // error.
            var deviceServiceNotification = e.Value as DeviceServiceNotification;
            if (deviceServiceNotification != null)
                base.Emit(DeviceServiceNotificationArrived, deviceServiceNotification);
        }
    }
}
