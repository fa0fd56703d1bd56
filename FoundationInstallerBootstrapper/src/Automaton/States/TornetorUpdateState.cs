/*
 * State for the TornetorUpdate stage, entered when a Tornetor detection is reported; entering it
 * runs the injected runner in the background.
 */
using Foundation.Installer.Bootstrapper.Automaton.StateRunners;

namespace Foundation.Installer.Bootstrapper.Automaton.States
{
    internal sealed class TornetorUpdateState : AsyncInstallerState
    {
        public TornetorUpdateState(IUninstallTornetorStateRunner stateRunner)
            : base(InstallerStage.TornetorUpdate, stateRunner)
        {
        }
    }
}
