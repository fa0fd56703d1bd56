/*
 * Wraps another processing state runner so that, when the bundle is resumed after a reboot, it
 * first checks the installer service through MsiHelper on a thread-pool thread and only then runs
 * the wrapped runner. A busy or timed-out result only adds log lines, and the decoratee still runs
 * next.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Installer.Bootstrapper;
using Foundation.Installer.Bootstrapper.Automaton;
using Foundation.Installer.Bootstrapper.Automaton.Base;
using Foundation.Installer.Bootstrapper.Automaton.StateRunners;
using Foundation.Installer.Common.Logging;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;


namespace Suite.Installer.Bootstrapper.Automaton.StateRunners
{
    internal sealed class InstallerServiceFreeGuard : IProcessingInstallerStateRunner
    {
        private readonly IProcessingInstallerStateRunner _decoratee;
        private readonly BootstrapperApplication _bootstrapper;
        private readonly ILogger _logger;

        public InstallerServiceFreeGuard([NotNull] IProcessingInstallerStateRunner decoratee, [NotNull] BootstrapperApplication bootstrapper, [NotNull] ILogger logger)
        {
            _bootstrapper = Check.NotNull(bootstrapper, nameof(bootstrapper));
            _logger = Check.NotNull(logger, nameof(logger));
            _decoratee = Check.NotNull(decoratee, nameof(decoratee));
        }

        public async Task RunAsync(IStateBase<InstallerStage> state, object data, CancellationToken cancellationToken)
        {
            // Task.Run keeps the possibly long blocking check off the caller's thread. The token
            // only stops the check from starting if it is already cancelled; once the check is
            // running, the token is not observed.
            await Task.Run(WaitInstallerServiceFree, cancellationToken).ConfigureAwait(false);
            await _decoratee.RunAsync(state, data, cancellationToken).ConfigureAwait(false);
        }

        private void WaitInstallerServiceFree()
        {
            // Other resume types skip the check entirely and log nothing.
            if (_bootstrapper.Command.Resume == ResumeType.Reboot)
            {
                // A zero timeout gives an immediate answer, so the waiting message is logged only
                // when the first call returns false.
                if (!MsiHelper.GetInstallerServiceFree(TimeSpan.Zero))
                {
                    _logger.Log("Another msi installation is in progress. Waiting for completion...");

                    if (!MsiHelper.GetInstallerServiceFree(TimeSpan.FromMinutes(5)))
                    {
                        _logger.Log("Another msi installation is in progress. Waiting timeout. Making attempt to continue installation.");
                        // Returning here only ends the check; RunAsync still calls the decoratee
                        // afterwards.
                        return;
                    }
                }

                _logger.Log("No other msi installation in progress. Continuing installation.");
            }
        }
    }
}
