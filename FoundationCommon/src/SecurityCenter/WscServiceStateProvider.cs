using System;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Interop.Service;
using Foundation.Service;

namespace Foundation.Common.SecurityCenter
{
    /// <summary>
    /// Follows the Security Center service through a <see cref="ServiceStatusWatcher"/>.
    /// </summary>
    public sealed class WscServiceStateProvider : IWscServiceStateProvider, IDisposable
    {
        private readonly ServiceStatusWatcher _watcher;

        public WscServiceStateProvider()
        {
            _watcher = new ServiceStatusWatcher(SecurityCenterHelper.ServiceName);
            // Subscribed before the first Refresh, so no change after it is missed.
            _watcher.StateChange += HandleStateChange;
            _watcher.Refresh();
        }

        public event EventHandler<ValueEventArgs<bool>>? IsRunningChanged;

        public bool IsSupported => WscServiceHelper.IsWscSupported;

        public bool IsRunning => _watcher.State == ServiceState.Running;

        public async Task WaitIsRunningAsync(CancellationToken cancellationToken)
        {
            // Continuations run off the thread raising the event, so a waiter cannot hold up the
            // watcher.
            var running = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            void Handler(object? sender, ValueEventArgs<bool> e)
            {
                if (e.Value)
                {
                    running.TrySetResult(true);
                }
            }

            // Subscribed before IsRunning is checked, so a start between the check and the await
            // is not missed.
            IsRunningChanged += Handler;
            try
            {
                if (IsRunning)
                {
                    return;
                }

                // A cancel makes the await throw OperationCanceledException carrying the token.
                using (cancellationToken.Register(() => running.TrySetCanceled(cancellationToken)))
                {
                    await running.Task.ConfigureAwait(false);
                }
            }
            finally
            {
                // Unsubscribed on every path, so finished waits leave no handlers behind.
                IsRunningChanged -= Handler;
            }
        }

        public void Dispose()
        {
            _watcher.StateChange -= HandleStateChange;
            _watcher.Dispose();
        }

        private void HandleStateChange(object? sender, ValueChangedEventArgs<ServiceState> e)
        {
            var wasRunning = e.OldValue == ServiceState.Running;
            var isRunning = e.Value == ServiceState.Running;
            // Raised only on moves into or out of Running. A change between two non-running states
            // raises nothing.
            if (wasRunning != isRunning)
            {
                IsRunningChanged?.Invoke(this, new ValueEventArgs<bool>(isRunning));
            }
        }
    }
}
