/*
 * State for the TornetorUninstall stage; it has no runner and starts no work on entry.
 */
namespace Foundation.Installer.Bootstrapper.Automaton.States
{
    internal sealed class TornetorUninstallState : InstallerState
    {
        public TornetorUninstallState()
          : base(InstallerStage.TornetorUninstall)
        {
        }
    }
}
