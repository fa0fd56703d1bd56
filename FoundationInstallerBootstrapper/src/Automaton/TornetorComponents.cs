/*
 * Adds the two Tornetor stage states to the same InstallerState collection the machine indexes,
 * plus the runner that one of them uses. Without these, a Tornetor detection would reach a stage
 * missing from the machine's dictionary.
 */
using Foundation.Composition;
using Foundation.Installer.Bootstrapper.Automaton.States;
using Foundation.Installer.Bootstrapper.Automaton.StateRunners;

namespace Foundation.Installer.Bootstrapper.Automaton
{
    internal sealed class TornetorComponents : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            registrar.RegisterSingleton<IUninstallTornetorStateRunner, UninstallTornetorStateRunner>();
            registrar.AppendToSingletonCollection<InstallerState, TornetorUninstallState>();
            registrar.AppendToSingletonCollection<InstallerState, TornetorUpdateState>();
        }


    }
}
