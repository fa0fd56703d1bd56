using System.Collections.Generic;
using Foundation.Common.Data;
using Foundation.Composition;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Composition.Modularity;
using Foundation.Sdk.Presentation;
using Foundation.Sdk.Presentation.Shutdown;
using Foundation.Sdk.Presentation.ViewModels.Dialogs;
using Foundation.Sdk.Presentation.ViewModels.Localization;
using Foundation.Sdk.Presentation.Wpf;
using Foundation.Sdk.Presentation.Wpf.Controls.MessageBoxes;
using Foundation.SystemNotifications;
using Suite.Client.Presentation.Actions;
using Suite.Client.Presentation.Services;
using Suite.Client.Presentation.StartupCommands;
using Suite.Client.Presentation.Tracking;
using Suite.Client.Presentation.Update;
using Suite.Client.Presentation.ViewModels.Dialogs;
using Suite.Client.Presentation.ViewModels.Toasts;
using Suite.Client.Presentation.Workflows;
using Suite.Client.Presentation.Workflows.Authentication;
using Suite.Client.Presentation.Workflows.Authentication.SignIn;
using Suite.Client.Presentation.Workflows.Authentication.SignUp;
using Suite.Client.Presentation.Workflows.Authentication.Suspended;
using Suite.Common;

namespace Suite.Client.Presentation;

/// <summary>
/// Represents the Suite presentation module, which is the top-level module for the Client application's graphical
/// window (presentation).  At present, there shall never be another behavior grouping built as such a module, and so
/// there is no interface for this module.
/// </summary>
public sealed class SuitePresentationModule : LoadableModule<IApplication>
{
    /// <summary>
    /// Passed to the suite component, which is always yielded first; no assignment to this field
    /// appears in this class, so it holds whatever the containing type sets.
    /// </summary>
    private readonly IValueProviderRegistrar valueProviders;

    /// <inheritdoc />
    public override string Name => "Suite.Client.Presentation";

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

            // Reflections
            yield return ReflectionModule.All("AuthorizedWorkflowManager", this.Name);
            yield return ReflectionModule.All("AuthorizedWorkflowProvider", this.Name);
            yield return ReflectionModule.All("ViewModelProvider", this.Name);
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
            yield return ReflectionModule.All("DefaultLocalizationProvider", this.Name);
            yield return ReflectionModule.All("CustomLocalizationProvider", this.Name);
        }
    }

    /// <inheritdoc />
    protected override ILifetimeStrategy<IApplication> CreateLifetimeStrategy(IServiceRegistry serviceRegistry) =>
        new ApplicationLifetimeStrategy(serviceRegistry.GetInstance<IGlobalTaskQueue>());
}
