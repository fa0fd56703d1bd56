using Foundation.Common;
using Foundation.Common.Networking.Wireless.Notification;

namespace Foundation.Networking.Wireless
{
    /// <summary>
    /// Narrows the service's notifications to the media specific kind and raises them through its
    /// own event.
    /// </summary>
    internal sealed class MediaSpecificEvents : WirelessEventsBase, IMediaSpecificEvents
    {
        public event ValueEventHandler<MediaSpecificNotification> MediaSpecificNotificationArrived;

        public MediaSpecificEvents(IWlanService wlanService) : base(wlanService) { }

        /// <summary>
        /// Only media specific notifications raise an event; other notifications are ignored.
        /// </summary>
        protected override void HandleNotificationArrived(object sender, ValueEventArgs<WlanNotification> e)
        {
            // A null value fails the type pattern, so it is dropped like any other kind.
            if (e.Value is MediaSpecificNotification mediaSpecificNotification)
                Emit(MediaSpecificNotificationArrived, mediaSpecificNotification);
        }
    }
}
