/*
 * State for the Finished stage; it has no runner, so entering it starts no work.
 */
namespace Foundation.Installer.Bootstrapper.Automaton.States
{
    internal sealed class FinishedInstallerState : InstallerState
    {
        public FinishedInstallerState()
            : base(InstallerStage.Finished)
        {
        }
    }
}
