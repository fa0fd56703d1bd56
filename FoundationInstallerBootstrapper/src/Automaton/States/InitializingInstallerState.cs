/*
 * State for the Initializing stage; its background task runs the initializing runner, which
 * detects the installed product and picks the next startup stage.
 */
using Foundation.Installer.Bootstrapper.Automaton.StateRunners;

namespace Foundation.Installer.Bootstrapper.Automaton.States
{
    internal sealed class InitializingInstallerState : AsyncInstallerState
    {
        public InitializingInstallerState(IInitializingInstallerStateRunner stateRunner)
            : base(InstallerStage.Initializing, stateRunner)
        {
        }
    }
}
