/*
 * Turns the service's ransomware-process-terminated callbacks into a ProcessTerminated event
 * carrying the executable path. The one subscription made in the constructor is the only state,
 * and Dispose ends it.
 */
using System;
using Foundation.Annotations;
using Foundation.Common;
using Suite.Common.Av.Communication.Callbacks;
using Foundation.Rpc.Client;
using Foundation.Common.Reactive;

namespace Suite.Client.Av.Internal
{
    internal sealed class Ransomware : IRansomwareEvents
    {
        public Ransomware(ICallbackObservable callbackObservable)
        {
            Check.NotNull(callbackObservable, nameof(callbackObservable));

            subscription = callbackObservable
                .GetObservable<RansomwareProcessTerminatedCallback>()
                .Subscribe(OnRansomwareProcessTerminated);
        }

        /// <summary>
        /// Raised synchronously from the callback handler, with this instance as sender and only
        /// the executable path as data.
        /// </summary>
        public event EventHandler<ProcessTerminatedEventArgs> ProcessTerminated;

        public void Dispose()
        {
            subscription.Dispose();
        }

        private void OnRansomwareProcessTerminated(RansomwareProcessTerminatedCallback e)
        {
            ProcessTerminated.SafeInvoke(this, new ProcessTerminatedEventArgs(e.ExecutablePath));
        }

        private readonly IDisposable subscription;
    }
}
