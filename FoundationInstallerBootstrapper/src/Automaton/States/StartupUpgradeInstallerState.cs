/*
 * State for the StartupUpgrade stage, reached when the product is installed and an upgrade is
 * detected; its runner runs in the background.
 */
using Foundation.Installer.Bootstrapper.Automaton.StateRunners;

namespace Foundation.Installer.Bootstrapper.Automaton.States
{

    internal sealed class StartupUpgradeInstallerState : AsyncInstallerState
    {
        public StartupUpgradeInstallerState(IStartupUpgradeInstallerStateRunner stateRunner)
            : base(InstallerStage.StartupUpgrade, stateRunner)
        {
        }
    }
}
