#region

using System;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Networking.Wireless.Notification;

#endregion

namespace Foundation.Networking.Wireless
{
    /// <summary>
    /// Base class for 802.11 wireless events.
    /// </summary>
    internal abstract class WirelessEventsBase : IDisposable
    {
        /// <summary>
        /// Flag indicating whether this instance has been disposed or not.
        /// </summary>
        private bool disposed;

        [NotNull]
        private readonly IWlanService wlanService;

        /// <summary>
        /// Initializes a new instance of the <see cref="WirelessEventsBase"/> class.
        /// </summary>
        /// <param name="wlanService">The wlan service.</param>
        protected WirelessEventsBase([NotNull] IWlanService wlanService)
        {
            // The field is assigned before the handler is attached, so a notification raised
            // during Enable already finds the service set.
            this.wlanService          = Check.NotNull(wlanService, nameof(wlanService));
            // The derived override is attached while the derived constructor has not run yet, so
            // overrides must not depend on derived fields.
            this.WlanService.NotificationArrived += HandleNotificationArrived;
            this.WlanService.Enable();
        }

        private IWlanService WlanService => wlanService;

        /// <summary>
        /// Handles the notification arrived event from the Wlan services.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The <see cref="ValueEventArgs{TData}"/> instance containing the event data.</param>
        protected abstract void HandleNotificationArrived(object sender, ValueEventArgs<WlanNotification> e);

        /// <summary>
        /// Dispose may be called more than once; only the first call disables the service and
        /// detaches the handler.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Used to invoke safe events.
        /// </summary>
        /// <typeparam name="TData">The type of the data.</typeparam>
        /// <param name="handler">The event to emit.</param>
        /// <param name="value">The value to emit with the event.</param>
        protected void Emit<TData>(ValueEventHandler<TData> handler, TData value)
        {
            // The handler value is captured when Emit is called, so subscribers added or removed
            // afterwards do not affect this emission.
            handler.SafeEmit(this, value, null);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // The service is disabled before the handler is detached, so notifications may
                    // still arrive while Disable is running.
                    this.WlanService.Disable();
                    this.WlanService.NotificationArrived -= HandleNotificationArrived;
                }
                // The flag is set even when disposing is false, so a later Dispose(true) will not
                // disable or unsubscribe.
                disposed = true;
            }
        }
    }
}
