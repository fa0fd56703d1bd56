using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Reactive;
using Foundation.Rpc.Client;
using Suite.Common.Av;
using Suite.Common.Av.Communication.Callbacks;
using Suite.Common.Av.Communication.Commands;

namespace Suite.Client.Av.Internal
{
    /// <summary>
    /// Sends the user's scan requests to the service and turns the service's scan callbacks back
    /// into scan events. A request the service cannot be reached for is dropped; the scan state
    /// the views show comes from the callbacks alone.
    /// </summary>
    internal sealed class ScanControls : IScanControls, IScanEvents, IDisposable
    {
        private readonly IServiceManagement _serviceManagement;
        private readonly IDisposable _subscription;

        public ScanControls(IServiceManagement serviceManagement, ICallbackObservable callbackObservable)
        {
            Check.NotNull(serviceManagement, nameof(serviceManagement));
            Check.NotNull(callbackObservable, nameof(callbackObservable));

            _serviceManagement = serviceManagement;
            _subscription = callbackObservable.GetObservable<ScanCallback>().Subscribe(HandleScanCallback);
        }

        public event EventHandler<ScanEventArgs> Started;

        public event EventHandler<ScanEventArgs> Paused;

        public event EventHandler<ScanEventArgs> Resumed;

        public event EventHandler<ScanEventArgs> Canceled;

        public event EventHandler<CompletedScanEventArgs> Completed;

        public Task StartScanAsync(OnDemandScanType scanType, IReadOnlyCollection<string> paths, Reason reason)
        {
            Check.NotNull(paths, nameof(paths));
            Check.NotNull(reason, nameof(reason));

            return ExecuteAsync(new StartScanCommand(scanType, paths.ToList(), reason));
        }

        public Task ResumeScanAsync(Reason reason) => ExecuteAsync(new ResumeScanCommand(Check.NotNull(reason, nameof(reason))));

        public Task PauseScanAsync(Reason reason) => ExecuteAsync(new PauseScanCommand(Check.NotNull(reason, nameof(reason))));

        public Task StopScanAsync(Reason reason) => ExecuteAsync(new StopScanCommand(Check.NotNull(reason, nameof(reason))));

        public void Dispose() => _subscription.Dispose();

        private async Task ExecuteAsync(Foundation.Rpc.Command command)
        {
            try
            {
                await _serviceManagement.ExecuteAsync(command).ConfigureAwait(false);
            }
            catch (ServiceCommunicationException)
            {
            }
        }

        private void HandleScanCallback(ScanCallback callback)
        {
            var args = new ScanEventArgs(callback.ScanType, callback.Reason);

            switch (callback.Type)
            {
                case ScanCallbackType.Start:
                    Started.SafeInvoke(this, args);
                    break;
                case ScanCallbackType.Pause:
                    Paused.SafeInvoke(this, args);
                    break;
                case ScanCallbackType.Resume:
                    Resumed.SafeInvoke(this, args);
                    break;
                case ScanCallbackType.Cancel:
                    Canceled.SafeInvoke(this, args);
                    break;
                case ScanCallbackType.Completed:
                    Completed.SafeInvoke(this, new CompletedScanEventArgs(callback.ScanType, callback.Reason, callback.Threats.ToList()));
                    break;
            }
        }
    }
}
