using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Installer.Bootstrapper.Automaton.States;
using Foundation.Installer.Bootstrapper.Automaton.StateRunners;
using Foundation.Sdk;

namespace Foundation.Installer.Bootstrapper.Automaton
{
    /// <summary>
    /// Wires the state machine, the shared state info and every stage with its runner. Each stage
    /// type must appear once, because the machine indexes states by stage.
    /// </summary>
    internal sealed class InstallerStateMachineComponent : ICompositionComponent
    {
        public void Register([NotNull] ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.AppendContainerScopeService<InstallerStateMachine>()
                     .RegisterSingleton<IInstallerStateMachine, InstallerStateMachine>()
                     .RegisterSingleton<IInstallerStateInfo, IInstallerStateSetter, InstallerStateInfo>()
                     .AppendToSingletonCollection<InstallerState, InitializingInstallerState>()
                     .AppendToSingletonCollection<InstallerState, StartupNotPresentInstallerState>()
                     .AppendToSingletonCollection<InstallerState, StartupPresentInstallerState>()
                     .AppendToSingletonCollection<InstallerState, StartupUpgradeInstallerState>()
                     .AppendToSingletonCollection<InstallerState, ProcessingInstallerState>()
                     .AppendToSingletonCollection<InstallerState, FinishedInstallerState>()
                     .AppendToSingletonCollection<InstallerState, ErrorInstallerState>()
                     .RegisterSingleton<IInitializingInstallerStateRunner, InitializingInstallerStateRunner>()
                     .RegisterSingleton<IProcessingInstallerStateRunner, ProcessingInstallerStateRunner>()
                     .RegisterSingleton<IStartupNotPresentInstallerStateRunner, StartupNotPresentInstallerStateRunner>()
                     .RegisterSingleton<IStartupPresentInstallerStateRunner, StartupPresentInstallerStateRunner>()
                     .RegisterSingleton<IStartupUpgradeInstallerStateRunner, StartupUpgradeInstallerStateRunner>()
                     .RegisterSingletonDecorator<IApplication, StartStateMachineApplicationDecorator>();
        }
    }
}
