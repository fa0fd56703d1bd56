/*
 * State for the Processing stage; entering it runs the processing runner on a background task
 * until the runner finishes or the stage is left.
 */
using Foundation.Installer.Bootstrapper.Automaton.StateRunners;

namespace Foundation.Installer.Bootstrapper.Automaton.States
{
    internal sealed class ProcessingInstallerState : AsyncInstallerState
    {
        public ProcessingInstallerState(IProcessingInstallerStateRunner stateRunner)
            : base(InstallerStage.Processing, stateRunner)
        {
        }
    }
}
