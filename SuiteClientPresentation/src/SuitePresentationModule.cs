using System.Collections.Generic;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Data;
using Foundation.Composition;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Composition.Modularity;
using Foundation.Sdk.Presentation;
using Foundation.Sdk.Presentation.Shutdown;
using Foundation.Sdk.Presentation.ViewModels.Dialogs;
using Foundation.Sdk.Presentation.Wpf;
using Foundation.SystemNotifications;
using Suite.Client.Presentation.Actions;
using Suite.Client.Presentation.Services;
using Suite.Client.Presentation.StartupCommands;
using Suite.Client.Presentation.Tracking;
using Suite.Client.Presentation.Update;
using Suite.Client.Presentation.ViewModels.Dialogs;
using Suite.Client.Presentation.ViewModels.Toasts;
using Suite.Client.Presentation.Workflows;
using Suite.Common;
using Microsoft.Extensions.Logging;

namespace Suite.Client.Presentation;

/// <summary>
/// Represents the Suite presentation module, which is the top-level module for the Client application's graphical
/// window (presentation).  At present, there shall never be another behavior grouping built as such a module, and so
/// there is no interface for this module.
/// </summary>
public sealed class SuitePresentationModule : LoadableModule<IApplication>
{
    /// <summary>
    /// Passed to the suite component, which is always yielded first.
    /// </summary>
    private readonly IValueProviderRegistrar valueProviders;

    /// <summary>
    /// The module hangs below the application's root module; the value providers are the
    /// application's catalog, where the suite component registers the shared values.
    /// </summary>
    public SuitePresentationModule(ILogger<SuitePresentationModule> logger, IApplicationModule parent, IValueProviderRegistrar valueProviders)
        : base(logger, parent, new PluginViewsBehavior("Av", "Vpn"))
    {
        Check.NotNull(valueProviders, nameof(valueProviders));

        this.valueProviders = valueProviders;
    }

    /// <inheritdoc />
    public override string Name => "Suite.Client.Presentation";

    /// <summary>
    /// The client's screens and its antivirus and VPN plugins are the DLLs beside the program
    /// (Suite.Client.Presentation, Suite.Client.Av, Suite.Client.Vpn).
    /// </summary>
    private const string ClientAssemblyPattern = "Suite.Client.*.dll";

    /// <inheritdoc />
    protected override IEnumerable<ICompositionComponent> Components
    {
        // Components are produced lazily in this order each time the property is enumerated, so
        // the module sees the suite component before the shared presentation and dialog
        // components.
        get
        {
            yield return new SuiteComponent(valueProviders);

            // Foundation components
            yield return new SdkPresentationComponent();
            yield return new SdkPresentationWpfComponent();
            // Dialogs are bound to the dialog region here; the suite dialog and toast components
            // follow the generic ones they build on.
            yield return new SdkDialogsComponent(PresentationRegions.Dialog);
            yield return new SuiteDialogsComponent();
            yield return new SuiteToastsComponent();
            yield return new SystemNotificationComponent();

            // Tracking
            yield return new SuitePresentationTrackingComponent();

            // Updates
            yield return new ApplicationUpdatePresentationComponent();

            // Shutdown
            yield return new ApplicationShutdownComponent();

            // Composition
            yield return CompositionComponent.Create(
                register =>
                {
                    // Startup, the main window strategy and the action command factory are
                    // singletons, so every consumer shares one instance for the container's life.
                    register.RegisterSingleton<IApplicationStartup, Startup.SuiteApplicationStartup>();
                    register.RegisterSingleton<Startup.IMainWindowStartupStrategy, Startup.MainWindowStartupStrategy>();
                    register.RegisterSingleton<IActionCommandFactory, ActionCommandFactory>();
                    // Appended rather than registered, so further specific factories can join the
                    // same collection without replacing this one.
                    register.AppendToSingletonCollection<ISpecificActionCommandFactory, OpenBrowserActionCommandFactory>();

                    // The appender service is a container-scope service, while the handler it
                    // works with is a plain singleton registered right after it.
                    register.AppendContainerScopeService<DefaultCommandLineHandlerAppenderService>();
                    register.RegisterSingleton<DefaultCommandLineHandler>();
                });

            yield return new WorkflowsComponent();
            yield return new PresentationServicesComponent();

            // Reflections: the plugins' components carry this module's name; one scan finds each
            // of them once. Then the suite's views and view models, found by the tag on their
            // components; the antivirus and VPN views are composed apart (PluginViewsBehavior).
            yield return ReflectionModule.All(ClientAssemblyPattern, this.Name);
            yield return ReflectionModule.All(ClientAssemblyPattern, "Suite.Presentation");
        }
    }

    /// <inheritdoc />
    protected override IEnumerable<ICompositionComponent> IsolatedComponents
    {
        // These localization scans are kept apart from the main components and are always yielded
        // in the same two-step order.
        get
        {
            // Reflections
            yield return ReflectionModule.All(ClientAssemblyPattern, "DefaultLocalizationProvider");
            yield return ReflectionModule.All(ClientAssemblyPattern, "CustomLocalizationProvider");
        }
    }

    /// <inheritdoc />
    protected override ILifetimeStrategy<IApplication> CreateLifetimeStrategy(IServiceRegistry serviceRegistry) =>
        new ApplicationLifetimeStrategy(serviceRegistry.GetInstance<IGlobalTaskQueue>());

    /// <summary>
    /// Composes each plugin's views (the components tagged "Av" and "Vpn") in a child node of the
    /// module's node, named after the plugin, as the service composes each of its plugins in a
    /// node of its own. A views component registers the view types of its node, so the antivirus
    /// and VPN data templates cover their own views and the suite's cover the suite's; the nodes
    /// read the view models' registries from the module's node and go when the module unloads.
    /// </summary>
    private sealed class PluginViewsBehavior : ModuleBehavior
    {
        private readonly string[] plugins;
        private readonly List<ICompositionContainer> nodes = new List<ICompositionContainer>();

        public PluginViewsBehavior(params string[] plugins)
        {
            this.plugins = plugins;
        }

        protected override Task OnLoadInternalAsync(IApplicationModuleInfo moduleInfo, ICompositionNode moduleCompositionNode, ICompositionNode isolatedCompositionNode)
        {
            foreach (var plugin in plugins)
            {
                nodes.Add(moduleCompositionNode.CreateChild(plugin)
                    .AddComponent(ReflectionModule.All(ClientAssemblyPattern, plugin))
                    .WithOptions(new CompositionContainerOptionsBuilder { ValidateOnBuild = false })
                    .Build());
            }

            return base.OnLoadInternalAsync(moduleInfo, moduleCompositionNode, isolatedCompositionNode);
        }

        protected override async Task OnUnloadInternalAsync()
        {
            foreach (var node in nodes)
            {
                await node.DisposeAsync().ConfigureAwait(false);
            }

            nodes.Clear();
            await base.OnUnloadInternalAsync().ConfigureAwait(false);
        }
    }
}
