/*
 * Wraps a processing state runner and blocks upgrades from installed versions older than 3.2.0.
 * When detection reports such an upgrade version, it queues an error report with code -2 and the
 * unsupported-upgrade texts, then returns without running the decoratee.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Suite.Installer.Bootstrapper.Properties.Aura;
using Foundation.Annotations;
using Foundation.Installer.Bootstrapper;
using Foundation.Installer.Bootstrapper.Automaton;
using Foundation.Installer.Bootstrapper.Automaton.Base;
using Foundation.Installer.Bootstrapper.Automaton.StateRunners;


namespace Suite.Installer.Bootstrapper.Automaton.StateRunners
{
    internal class UpgradeGuard : IProcessingInstallerStateRunner
    {
        private readonly IProcessingInstallerStateRunner _decoratee;
        private readonly IDetectResult _detectResult;
        private readonly IErrorControls _errorControls;

        public UpgradeGuard(
            [NotNull] IProcessingInstallerStateRunner decoratee,
            [NotNull] IDetectResult detectResult,
            [NotNull] IErrorControls errorControls)
        {
            Check.NotNull(decoratee, nameof(decoratee));
            Check.NotNull(detectResult, nameof(detectResult));
            Check.NotNull(errorControls, nameof(errorControls));

            _decoratee = decoratee;
            _detectResult = detectResult;
            _errorControls = errorControls;
        }

        public async Task RunAsync(IStateBase<InstallerStage> state, object data, CancellationToken cancellationToken)
        {
            // A null UpgradeVersion means no upgrade was detected, and the run goes on. For
            // example, 3.1.9 is blocked, while 3.2.0 and 4.0 continue to the decoratee.
            if (_detectResult.UpgradeVersion != null && _detectResult.UpgradeVersion < new Version(3, 2, 0))
            {
                #pragma warning disable 4014
                // Not awaited, so RunAsync completes right away and the chain stops here. A token
                // that is already cancelled keeps the report from running.
                Task.Run(
                    () => _errorControls.ReportInstallerError(-2, Resources.UnsupportedUpgrade_Message, Resources.UnsupportedUpgrade_Group), cancellationToken);
                #pragma warning restore 4014
                
                return;
            }
            
            await _decoratee.RunAsync(state, data, cancellationToken).ConfigureAwait(false);
        }
    }
}
