/*
 * Composition component that wires up the installer's presentation layer. It adds the navigation,
 * threading, tracking, window and dialog components, then registers the singletons and
 * container-scope services that install requests, integrity checks, reboot prompts and window
 * closing depend on.
 */
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Installer.Bootstrapper.Automaton;
using Foundation.Installer.Bootstrapper.Presentation.Dialogs;
using Foundation.Installer.Bootstrapper.Presentation.Services;
using Foundation.Installer.Bootstrapper.Presentation.Tracking;
using Foundation.Installer.Bootstrapper.Presentation.Window;
using Foundation.Sdk.Composition.Modularity;
using Foundation.Sdk.Composition.Resources;
using Foundation.Sdk.Presentation.Resources;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Foundation.Sdk.Presentation.Window;

namespace Foundation.Installer.Bootstrapper.Presentation
{
    internal sealed class PresentationComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.AddComponent<NavigationComponent>();
            registrar.AddComponent<PresentationThreadingComponent>();

            registrar.RegisterSingleton<IModuleResourceFactory, PresentationModuleResourceFactory>();
            registrar.AppendContainerScopeService<MergeModuleResourcesService>();

            registrar.AddComponent<ViewModelTrackingComponent>();
            registrar.AppendContainerScopeService<InstallerTrackingDefinition>();

            registrar.AddComponent<PresentationWindowComponent>();
            registrar.AddComponent<InstallerDialogsComponent>();

            registrar.RegisterSingleton<IGlobalTaskQueue, GlobalTaskQueue>();

            // One singleton serves both interfaces, so launcher calls from the UI complete the
            // same sources that the install sequence awaits.
            registrar.RegisterSingleton<IInstallSequenceRequests, IInstallationProcessLauncher, InstallationProcessLauncherMediator>();

            registrar.AppendContainerScopeService<BundleIntegrityCheckerService>();
            registrar.AppendContainerScopeService<RebootPromptService>();

            registrar.RegisterSingleton<BundleIntegrityChecker>();

            registrar.AppendToSingletonCollection<IStateTransitionApprover, ExplicitUpdateUserPrompt>(false, true);

            // One instance again backs both interfaces, so DisableClosingPrompt called through the
            // override interface changes what HandleClosing does.
            registrar.RegisterSingleton<IMainWindowClosingHandler, IMainWindowClosingPromptOverride, MainWindowClosingHandler>(true);
            registrar.RegisterSingleton<AutoCloseService>();

            registrar.AppendContainerScopeService<ClosingHandler>();
            // A singleton is needed so that AutoCloseService, which calls Close, and
            // ClosingHandler, which listens to Closed, share the same event.
            registrar.RegisterSingleton<ClosingMediator>();
        }
    }
}
