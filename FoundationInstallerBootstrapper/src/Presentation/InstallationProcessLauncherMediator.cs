/*
 * Bridges the UI and the install sequence: UI code calls the IInstallationProcessLauncher methods
 * to request an operation, and sequence code awaits the matching IInstallSequenceRequests method
 * until that request arrives or its token is cancelled. Each of the five operations has its own
 * completion source, created in the constructor and shared by its launcher method and its wait
 * method. A request made before anyone waits is not lost, because the source stays completed and a
 * later wait returns at once.
 */
using System.Threading;
using System.Threading.Tasks;
using Foundation.Common.Threading;
using Void = Foundation.Common.Threading.Void;

namespace Foundation.Installer.Bootstrapper.Presentation
{
    internal sealed class InstallationProcessLauncherMediator : IInstallationProcessLauncher, IInstallSequenceRequests
    {
        /// <summary>
        /// Each source completes at most once for the life of this instance, so after the first
        /// request every later wait for that operation finishes immediately.
        /// </summary>
        private readonly TaskCompletionSource<Void> _installTcs;
        private readonly TaskCompletionSource<Void> _uninstallTcs;
        private readonly TaskCompletionSource<Void> _repairTcs;
        private readonly TaskCompletionSource<Void> _modifyTcs;
        private readonly TaskCompletionSource<Void> _uninstallTornetorTcs;

        public InstallationProcessLauncherMediator()
        {
            // RunContinuationsAsynchronously keeps awaiting sequence code from running inline on
            // the thread that calls a launcher method, such as the UI thread.
            _installTcs = new TaskCompletionSource<Void>(TaskCreationOptions.RunContinuationsAsynchronously);
            _uninstallTcs = new TaskCompletionSource<Void>(TaskCreationOptions.RunContinuationsAsynchronously);
            _repairTcs = new TaskCompletionSource<Void>(TaskCreationOptions.RunContinuationsAsynchronously);
            _modifyTcs = new TaskCompletionSource<Void>(TaskCreationOptions.RunContinuationsAsynchronously);
            _uninstallTornetorTcs = new TaskCompletionSource<Void>(TaskCreationOptions.RunContinuationsAsynchronously);
        }

#region IInstallationProcessLauncher

        void IInstallationProcessLauncher.Install()
        {
            // TrySetResult makes repeated requests harmless: a second Install call returns false
            // instead of throwing InvalidOperationException as SetResult would.
            _installTcs.TrySetResult(default(Void));
        }

        void IInstallationProcessLauncher.Uninstall()
        {
            _uninstallTcs.TrySetResult(default(Void));
        }

        void IInstallationProcessLauncher.Repair()
        {
            _repairTcs.TrySetResult(default(Void));
        }

        void IInstallationProcessLauncher.Modify()
        {
            _modifyTcs.TrySetResult(default(Void));
        }

        void IInstallationProcessLauncher.UninstallTornetor()
        {
            _uninstallTornetorTcs.TrySetResult(default(Void));
        }

#endregion // IInstallationProcessLauncher

#region IInstallSequenceRequests

        async Task IInstallSequenceRequests.WaitForInstallRequestedAsync(CancellationToken cancellationToken)
        {
            // WhenAny returns the first of the two tasks to finish, and Unwrap awaits that task
            // itself, so the caller sees its outcome, such as a cancellation from the token-based
            // task, not just which task won. Cancellation leaves the completion source untouched,
            // so a later request can still complete it for the next wait.
            await Task.WhenAny(_installTcs.Task, TaskServices.ToCancelledTask(cancellationToken)).Unwrap().ConfigureAwait(false);
        }

        async Task IInstallSequenceRequests.WaitForUninstallRequestedAsync(CancellationToken cancellationToken)
        {
            await Task.WhenAny(_uninstallTcs.Task, TaskServices.ToCancelledTask(cancellationToken)).Unwrap().ConfigureAwait(false);
        }

        async Task IInstallSequenceRequests.WaitForRepairRequestedAsync(CancellationToken cancellationToken)
        {
            await Task.WhenAny(_repairTcs.Task, TaskServices.ToCancelledTask(cancellationToken)).Unwrap().ConfigureAwait(false);
        }

        async Task IInstallSequenceRequests.WaitForModifyRequestedAsync(CancellationToken cancellationToken)
        {
            await Task.WhenAny(_modifyTcs.Task, TaskServices.ToCancelledTask(cancellationToken)).Unwrap().ConfigureAwait(false);
        }

        async Task IInstallSequenceRequests.WaitForTornetorUninstallRequestedAsync(CancellationToken cancellationToken)
        {
            await Task.WhenAny(_uninstallTornetorTcs.Task, TaskServices.ToCancelledTask(cancellationToken)).Unwrap().ConfigureAwait(false);
        }

#endregion // IInstallSequenceRequests
    }
}
