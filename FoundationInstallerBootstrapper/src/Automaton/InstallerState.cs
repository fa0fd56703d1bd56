/*
 * Base type for every installer stage, tying StateBase to the InstallerStage key that the machine
 * uses to look states up.
 */
using Foundation.Annotations;
using Foundation.Installer.Bootstrapper.Automaton.Base;

namespace Foundation.Installer.Bootstrapper.Automaton
{
    internal abstract class InstallerState : StateBase<InstallerStage>
    {
        protected InstallerState(InstallerStage projectState)
            : base(projectState)
        {
        }
    }
}
