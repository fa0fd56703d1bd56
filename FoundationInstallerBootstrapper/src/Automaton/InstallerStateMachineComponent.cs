/*
 * Wires the state machine into composition. The machine is registered as a container scope service
 * and as the IInstallerStateMachine singleton, and the state info is registered under its reader
 * and setter interfaces. The seven stage states join the InstallerState collection that the
 * machine's constructor receives. Runners are registered for the five asynchronous stages, and the
 * application is decorated so that running it also starts the machine.
 */
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Installer.Bootstrapper.Automaton.States;
using Foundation.Installer.Bootstrapper.Automaton.StateRunners;
using Foundation.Sdk;

namespace Foundation.Installer.Bootstrapper.Automaton
{
    internal sealed class InstallerStateMachineComponent : ICompositionComponent
    {
        public void Register([NotNull] ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.AppendContainerScopeService<InstallerStateMachine>();
            registrar.RegisterSingleton<IInstallerStateMachine, InstallerStateMachine>();
            // The machine takes the reader and the setter as separate dependencies: Transit reads
            // the current stage through one and writes through the other.
            registrar.RegisterSingleton<IInstallerStateInfo, IInstallerStateSetter, InstallerStateInfo>();
            registrar.AppendToSingletonCollection<InstallerState, InitializingInstallerState>();
            registrar.AppendToSingletonCollection<InstallerState, StartupNotPresentInstallerState>();
            registrar.AppendToSingletonCollection<InstallerState, StartupPresentInstallerState>();
            registrar.AppendToSingletonCollection<InstallerState, StartupUpgradeInstallerState>();
            registrar.AppendToSingletonCollection<InstallerState, ProcessingInstallerState>();
            registrar.AppendToSingletonCollection<InstallerState, FinishedInstallerState>();
            // Error and Finished have no runner, so entering them starts no work.
            registrar.AppendToSingletonCollection<InstallerState, ErrorInstallerState>();
            registrar.RegisterSingleton<IInitializingInstallerStateRunner, InitializingInstallerStateRunner>();
            registrar.RegisterSingleton<IProcessingInstallerStateRunner, ProcessingInstallerStateRunner>();
            registrar.RegisterSingleton<IStartupNotPresentInstallerStateRunner, StartupNotPresentInstallerStateRunner>();
            registrar.RegisterSingleton<IStartupPresentInstallerStateRunner, StartupPresentInstallerStateRunner>();
            registrar.RegisterSingleton<IStartupUpgradeInstallerStateRunner, StartupUpgradeInstallerStateRunner>();
            registrar.RegisterSingletonDecorator<IApplication, StartStateMachineApplicationDecorator>();
        }
    }
}
