/*
 * Runs the Initializing stage. It starts the engine's detection, waits for the bootstrapper's
 * DetectComplete event, and then requests the next stage based on what the detect result reports
 * about the installed product.
 */
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Foundation.Installer.Bootstrapper.Automaton.StateRunners
{
    internal class InitializingInstallerStateRunner : IInitializingInstallerStateRunner
    {
        private readonly Engine _engine;
        private readonly BootstrapperApplication _bootstrapper;
        private readonly IDetectResult _detectResult;

        public InitializingInstallerStateRunner([NotNull] Engine engine, [NotNull] BootstrapperApplication bootstrapper, [NotNull] IDetectResult detectResult)
        {
            _engine = Check.NotNull(engine, nameof(engine));
            _bootstrapper = Check.NotNull(bootstrapper, nameof(bootstrapper));
            _detectResult = Check.NotNull(detectResult, nameof(detectResult));
        }

        public async Task RunAsync(Base.IStateBase<InstallerStage> state, object data, CancellationToken cancellationToken)
        {
            // Engine.Detect is passed as the action, and the two lambdas attach and detach the
            // DetectComplete handler; the token lets Leave end the wait.
            await TaskServices.WaitForEventAsync<DetectCompleteEventArgs>(_engine.Detect, handler => _bootstrapper.DetectComplete += handler, handler => _bootstrapper.DetectComplete -= handler, cancellationToken).ConfigureAwait(false);

            if (_detectResult.IsInstalled)
            {
                // Installed with an upgrade detected goes to StartupUpgrade and installed without
                // one goes to StartupPresent; not installed goes to StartupNotPresent.
                var transitToState = _detectResult.IsUpgradeDetected ? InstallerStage.StartupUpgrade : InstallerStage.StartupPresent;
                state.RequestTransitionTo(transitToState, null);
            }
            else
            {
                state.RequestTransitionTo(InstallerStage.StartupNotPresent, null);
            }
        }
    }

}
