using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Installer.Bootstrapper;
using Foundation.Installer.Bootstrapper.Automaton.Base;
using Foundation.Installer.Bootstrapper.Automaton.StateRunners;
using Suite.Installer.Bootstrapper.Presentation;

namespace Suite.Installer.Bootstrapper.Automaton.StateRunners
{
    /// <summary>
    /// With the full UI, an installed Tornetor product leads to the update stage instead of
    /// detection; the report runs on its own task, like the other guards' errors.
    /// </summary>
    internal sealed class TornetorGuard : IInitializingInstallerStateRunner
    {
        private readonly IInitializingInstallerStateRunner _decoratee;
        private readonly ITornetorInstallationChecker _tornetorInstallationChecker;
        private readonly INotifyTornetorUpdate _notifyTornetorUpdate;
        private readonly LaunchParameters _launchParameters;

        public TornetorGuard([NotNull] IInitializingInstallerStateRunner decoratee,
                             [NotNull] ITornetorInstallationChecker tornetorInstallationChecker,
                             [NotNull] INotifyTornetorUpdate notifyTornetorUpdate,
                             [NotNull] LaunchParameters launchParameters)
        {
            _decoratee = Check.NotNull(decoratee, nameof(decoratee));
            _tornetorInstallationChecker = Check.NotNull(tornetorInstallationChecker, nameof(tornetorInstallationChecker));
            _notifyTornetorUpdate = Check.NotNull(notifyTornetorUpdate, nameof(notifyTornetorUpdate));
            _launchParameters = Check.NotNull(launchParameters, nameof(launchParameters));
        }

        public async Task RunAsync(IStateBase<InstallerStage> state, object data, CancellationToken cancellationToken)
        {
            // Runs without the full UI skip the check entirely and always go on to the wrapped
            // runner.
            if (_launchParameters.IsInteractive)
            {
                // With ConfigureAwait(false), the rest of this method, including the wrapped
                // runner's call, may continue off the original context.
                var tornetorProducts = await _tornetorInstallationChecker.GetInstalledAntivirusProducts().ConfigureAwait(false);
                // When at least one product is found, the wrapped runner is never called for this
                // state.
                if (tornetorProducts.Count > 0)
                {
                    // The report is started and not awaited, so RunAsync returns at once. The
                    // token only stops the task from starting if cancellation was already
                    // requested.
                    _ = Task.Run(_notifyTornetorUpdate.ReportTornetorInstallation, cancellationToken);
                    return;
                }
            }

            await _decoratee.RunAsync(state, data, cancellationToken).ConfigureAwait(false);
        }
    }
}
