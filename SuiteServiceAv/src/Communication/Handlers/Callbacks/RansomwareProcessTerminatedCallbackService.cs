/*
 * Forwards each process termination reported by the ransomware scanner to clients as a callback
 * carrying the executable path. Unlike the registration-based services, it keeps no state
 * snapshot: each ProcessTerminated event sends one message straight through the callback channel.
 * Initialize subscribes, and Dispose only unsubscribes, because there is no registration to
 * release.
 */
using Calvotor.Abstractions.RansomwareScan;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Rpc;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Callbacks;

namespace Suite.Service.Av.Communication.Handlers.Callbacks
{
    internal class RansomwareProcessTerminatedCallbackService : ICallbackService
    {
        private readonly ICallbackChannel _callbackChannel;
        private readonly IRansomwareScannerEvents _ransomwareScannerEvents;

        public RansomwareProcessTerminatedCallbackService(ICallbackChannel callbackChannel,
                                                          IRansomwareScannerEvents ransomwareScannerEvents)
        {
            Check.NotNull(callbackChannel, nameof(callbackChannel));
            Check.NotNull(ransomwareScannerEvents, nameof(ransomwareScannerEvents));
            
            _callbackChannel = callbackChannel;
            _ransomwareScannerEvents = ransomwareScannerEvents;
        }
        
        public void Initialize()
        {
            _ransomwareScannerEvents.ProcessTerminated += HandleProcessTerminated;
        }

        public void Dispose()
        {
            _ransomwareScannerEvents.ProcessTerminated -= HandleProcessTerminated;
        }

        private void HandleProcessTerminated(object sender, ProcessTerminatedEventArgs e)
        {
            // A new callback is built for each event from the event arguments alone, and only
            // ExecutablePath is taken from them.
            _callbackChannel.SendCallback(new RansomwareProcessTerminatedCallback
            {
                ExecutablePath = e.ExecutablePath
            });
        }
    }
}
