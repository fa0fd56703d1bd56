/*
 * Runs a stage's work on a background task: Enter starts the injected runner with a fresh
 * cancellation source, and Leave or Dispose cancel that source and block until the task ends. The
 * runner reports its outcome through RequestTransitionTo, which this class hands off to another
 * pool task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;

namespace Foundation.Installer.Bootstrapper.Automaton
{
    internal abstract class AsyncInstallerState : InstallerState, IDisposable
    {
        private readonly IAsyncInstallerStateRunner _stateRunner;
        private CancellationTokenSource _cancellationTokenSource;
        private Task _task;

        protected AsyncInstallerState(InstallerStage projectState, [NotNull] IAsyncInstallerStateRunner stateRunner)
            : base(projectState)
        {
            _stateRunner = Check.NotNull(stateRunner, nameof(stateRunner));
        }

        public sealed override void Enter(object data)
        {
            base.Enter(data);
            // A new source is made on each entry, and CancelAndWait disposes and clears it, so a
            // later Enter never reuses a cancelled token.
            _cancellationTokenSource = new CancellationTokenSource();
            _task = Task.Run(async () =>
            {
                // Only OperationCanceledException is swallowed; any other exception faults _task
                // and is rethrown by GetResult in CancelAndWait.
                try
                {
                    await RunAsync(data, _cancellationTokenSource.Token).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                }
            });
        }

        public sealed override void Leave()
        {
            base.Leave();
            CancelAndWait();
        }

        public void Dispose()
        {
            CancelAndWait();
        }

        private async Task RunAsync(object data, CancellationToken cancellationToken)
        {
            await _stateRunner.RunAsync(this, data, cancellationToken).ConfigureAwait(false);
        }

        public override void RequestTransitionTo(InstallerStage transitToState, object data)
        {
            // The request is raised on a separate task, so the runner's task that calls this is
            // not blocked while the machine handles it. Handling it inline could leave Leave
            // waiting on that same task.
            Task.Run(() => base.RequestTransitionTo(transitToState, data));
        }

        private void CancelAndWait()
        {
            // After the first Leave or Dispose the source is null, so later calls do nothing.
            if (_cancellationTokenSource != null)
            {
                _cancellationTokenSource.Cancel();
                _task?.GetAwaiter().GetResult();
                _cancellationTokenSource.Dispose();
                _cancellationTokenSource = null;
            }
        }
    }
}
