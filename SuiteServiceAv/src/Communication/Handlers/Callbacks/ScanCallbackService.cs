/*
 * Relays scan lifecycle events to clients as ScanCallback messages. Initialize subscribes to five
 * scan events, and each handler maps its event to one ScanCallbackType value. All five funnel into
 * SendCallback, which copies fields from the event's ScanInfo. Messages go through the callback
 * channel, one per occurrence, rather than through a registration, and Dispose detaches the same
 * five handlers.
 */
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Rpc;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Callbacks;
using Callback = Suite.Common.Av.Communication.Callbacks.ScanCallback;

namespace Suite.Service.Av.Communication.Handlers.Callbacks
{
    internal sealed class ScanCallbackService : ICallbackService
    {
        private readonly IScanEvents _scanEvents;
        private readonly ICallbackChannel _callbackChannel;

        public ScanCallbackService(IScanEvents scanEvents, ICallbackChannel callbackChannel)
        {
            Check.NotNull(scanEvents, nameof(scanEvents));
            Check.NotNull(callbackChannel, nameof(callbackChannel));

            _scanEvents = scanEvents;
            _callbackChannel = callbackChannel;
        }

        public void Initialize()
        {
            _scanEvents.Started += HandleScanStarted;
            _scanEvents.Canceled += HandleScanCanceled;
            _scanEvents.Completed += HandleScanCompleted;

            _scanEvents.Paused += HandleScanPaused;
            _scanEvents.Resumed += HandleScanResumed;
        }

        public void Dispose()
        {
            _scanEvents.Started -= HandleScanStarted;
            _scanEvents.Canceled -= HandleScanCanceled;
            _scanEvents.Completed -= HandleScanCompleted;

            _scanEvents.Paused -= HandleScanPaused;
            _scanEvents.Resumed -= HandleScanResumed;
        }

        /// <summary>
        /// The handlers differ only in the type tag. For example, a Paused event with some ScanInfo
        /// becomes a callback with Type Paused and that scan's ScanType, Reason and Threats.
        /// </summary>
        private void HandleScanStarted(object sender, ValueEventArgs<ScanInfo> e) => 
            SendCallback(ScanCallbackType.Started, e.Value);

        private void HandleScanCanceled(object sender, ValueEventArgs<ScanInfo> e) =>
            SendCallback(ScanCallbackType.Canceled, e.Value);

        private void HandleScanCompleted(object sender, ValueEventArgs<ScanInfo> e) => 
            SendCallback(ScanCallbackType.Completed, e.Value);

        private void HandleScanPaused(object sender, ValueEventArgs<ScanInfo> e) =>
            SendCallback(ScanCallbackType.Paused, e.Value);

        private void HandleScanResumed(object sender, ValueEventArgs<ScanInfo> e) =>
            SendCallback(ScanCallbackType.Resumed, e.Value);

        /// <summary>
        /// The reason is read through ActionMetadata rather than from ScanInfo itself. ScanType and
        /// Threats are taken from ScanInfo directly.
        /// </summary>
        private void SendCallback(ScanCallbackType type, ScanInfo info)
        {
            _callbackChannel.SendCallback(new Callback {
                Type = type,
                ScanType = info.ScanType,
                Reason = info.ActionMetadata.Reason,
                Threats = info.Threats
            });
        }
    }
}
