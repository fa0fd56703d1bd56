/*
 * Registers the workflow manager, the workflows and the related services with the composition
 * container, then adds the main workflow component.
 */
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Suite.Client.Presentation.DeepLink;
using Suite.Client.Presentation.WebExtension;
using Suite.Client.Presentation.Workflows.About;
using Suite.Client.Presentation.Workflows.Dashboard;
using Suite.Client.Presentation.Workflows.Identity;
using Suite.Client.Presentation.Workflows.Main;
using Suite.Client.Presentation.Workflows.Privacy;
using Suite.Client.Presentation.Workflows.Profile;
using Suite.Client.Presentation.Workflows.Settings;
using Suite.Client.Presentation.Workflows.Shell;

namespace Suite.Client.Presentation.Workflows
{
    internal sealed class WorkflowsComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            // A single shared manager keeps every region's workflow stack; per-request instances
            // would each see empty stacks.
            registrar.RegisterSingleton<IWorkflowManager, WorkflowManager>();
            // Transient workflows give each run a fresh instance, which the manager pushes and
            // pops independently.
            registrar.RegisterTransient<ShellWorkflow>();
            registrar.RegisterTransient<IDashboardWorkflow, DashboardWorkflow>();
            registrar.RegisterTransient<ISettingsWorkflow, SettingsWorkflow>();
            registrar.RegisterTransient<IIdentityWorkflow, IdentityWorkflow>();
            registrar.RegisterTransient<IProfileWorkflow, ProfileWorkflow>();
            registrar.RegisterTransient<IAboutWorkflow, AboutWorkflow>();
            registrar.RegisterTransient<IPrivacyWorkflow, PrivacyWorkflow>();
            // IHomeWorkflow implementations are gathered through a plugin catalog instead of one
            // fixed binding.
            registrar.RegisterPluginCatalog<IHomeWorkflow>();
            registrar.RegisterSingleton<DashboardHomeWorkflow>();
            registrar.RegisterSingleton<IHomeWorkflowFactory, HomeWorkflowFactory>();
            registrar.RegisterSingleton<IHomeInfoService, HomeInfoService>();
            registrar.RegisterSingleton<IDeepLinkHandlerService, DeepLinkHandlerService>();
            // The same handler type is also added to the IContainerScopeService singleton
            // collection, alongside its own IDeepLinkHandlerService registration.
            registrar.AppendToSingletonCollection<IContainerScopeService, DeepLinkHandlerService>();
            registrar.RegisterSingleton<IWebExtensionConnectionService, WebExtensionConnectionService>();

            // Registration continues in the nested component through the same registrar.
            registrar.AddComponent<MainWorkflowComponent>();
        }
    }
}
