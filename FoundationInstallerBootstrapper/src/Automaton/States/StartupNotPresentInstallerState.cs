/*
 * State for the StartupNotPresent stage, reached when detection finds nothing installed; entering
 * it runs its runner in the background.
 */
using Foundation.Installer.Bootstrapper.Automaton.StateRunners;

namespace Foundation.Installer.Bootstrapper.Automaton.States
{
    internal sealed class StartupNotPresentInstallerState : AsyncInstallerState
    {
        public StartupNotPresentInstallerState(IStartupNotPresentInstallerStateRunner stateRunner)
            : base(InstallerStage.StartupNotPresent, stateRunner)
        {
        }
    }
}
