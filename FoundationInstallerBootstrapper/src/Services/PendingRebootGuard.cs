/*
 * Wraps the state runner for the initializing installer stage and refuses to start it while a
 * reboot is pending. It asks the pending reboot provider about two separate markers. If either is
 * set, it reports an installer error and returns without calling the wrapped runner; otherwise
 * control passes straight through to the decoratee. The whole check is skipped when detection says
 * the bundle is being uninstalled as part of an upgrade.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

using Foundation.Annotations;
using Foundation.Installer.Bootstrapper.Automaton;
using Foundation.Installer.Bootstrapper.Automaton.Base;
using Foundation.Installer.Bootstrapper.Automaton.StateRunners;
using Foundation.Installer.Common;
using Foundation.Installer.Common.Logging;


namespace Foundation.Installer.Bootstrapper.Services
{
    /// <summary>
    /// Pending reboot guard.
    /// </summary>
    internal sealed class PendingRebootGuard : IInitializingInstallerStateRunner
    {
        /// <summary>
        /// Passed both as the reported error code and to Win32Exception, whose Message supplies the
        /// system text for that code.
        /// </summary>
        private const int RebootPendingErrorCode = -2147024546;

        private readonly IPendingRebootProvider _pendingRebootProvider;
        private readonly IErrorControls _errorControls;
        private readonly IInitializingInstallerStateRunner _decoratee;
        private readonly IDetectResult _detectResult;

        /// <summary>
        /// Initializes a new instance of the <see cref="PendingRebootGuard"/> class.
        /// </summary>
        public PendingRebootGuard(
            IPendingRebootProvider pendingRebootProvider,
            IErrorControls errorControls,
            IInitializingInstallerStateRunner decoratee,
            IDetectResult detectResult)
        {
            _pendingRebootProvider = pendingRebootProvider.NotNull("pendingRebootProvider");
            _errorControls = errorControls.NotNull("errorControls");
            _decoratee = decoratee.NotNull("decoratee");
            _detectResult = detectResult.NotNull("detectResult");
        }

        /// <summary>
        /// Run asynchronously.
        /// </summary>
        public async Task RunAsync(IStateBase<InstallerStage> state, object data, CancellationToken cancellationToken)
        {
            // During an upgrade-driven uninstall, a pending reboot does not block the run.
            if (!_detectResult.IsUninstallingDuringUpgrade)
            {
                if (_pendingRebootProvider.IsRebootPending || _pendingRebootProvider.IsTornetorRebootPending)
                {
                    // The error is reported on a pool thread and not awaited, so RunAsync
                    // completes at once; if the token is already cancelled, the report never
                    // starts.
                    _ = Task.Run(() => _errorControls.ReportInstallerError(
                        RebootPendingErrorCode,
                        new Win32Exception(RebootPendingErrorCode).Message,
                        null,
                        GetType().Name), cancellationToken);
                    return;
                }
            }

            await _decoratee.RunAsync(state, data, cancellationToken).ConfigureAwait(false);
        }
    }
}
