/*
 * State for the StartupPresent stage, reached when the product is installed and no upgrade is
 * detected; its runner runs in the background.
 */
using Foundation.Installer.Bootstrapper.Automaton.StateRunners;

namespace Foundation.Installer.Bootstrapper.Automaton.States
{
    internal sealed class StartupPresentInstallerState : AsyncInstallerState
    {
        public StartupPresentInstallerState(IStartupPresentInstallerStateRunner stateRunner)
            : base(InstallerStage.StartupPresent, stateRunner)
        {
        }
    }
}
