/*
 * State for the Error stage; it has no runner, so entering it starts no work.
 */
namespace Foundation.Installer.Bootstrapper.Automaton.States
{
    internal sealed class ErrorInstallerState : InstallerState
    {
        public ErrorInstallerState()
            : base(InstallerStage.Error)
        {
        }
    }
}
