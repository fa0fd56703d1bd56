using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Sdk.Composition;
using Suite.Client.Presentation.Services;
using Suite.Client.Av.Presentation.ViewModels.Dialogs;
using Suite.Client.Av.Presentation.Workflows;
using Suite.Client.Av.Presentation.Workflows.Home;
using Suite.Client.Av.Presentation.Workflows.Main;
using Suite.Client.Av.Presentation.Workflows.Performance;
using Suite.Client.Av.Presentation.Workflows.RecoverFiles;
using Suite.Client.Av.Presentation.Workflows.Scan;
using Suite.Client.Av.Presentation.Workflows.Settings;
using Suite.Client.Av.Presentation.Workflows.USB;

namespace Suite.Client.Av.Presentation
{
    /// <summary>
    /// Registers the antivirus screens' workflows, the plugin that adds them to the shell, the
    /// tray, banner and notification services, and the tracking definitions. Found by the
    /// presentation module's scan for its part name.
    /// </summary>
    [ExtensionModule("Suite.Client.Presentation")]
    public sealed class AvPresentationComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            // A workflow runs once and exits, so every run gets a new one.
            registrar.RegisterTransient<IAntivirusWorkflow, AntivirusWorkflow>();
            registrar.RegisterTransient<IAvDashboardWorkflow, AvDashboardWorkflow>();
            registrar.RegisterTransient<IAvRecoverFilesWorkflow, AvRecoverFilesWorkflow>();
            registrar.RegisterTransient<IAvSettingsWorkflow, AvSettingsWorkflow>();
            registrar.RegisterTransient<IPerformanceWorkflow, PerformanceWorkflow>();
            registrar.RegisterTransient<IScanWorkflow, ScanWorkflow>();
            registrar.RegisterTransient<IUSBManagerWorkflow, USBManagerWorkflow>();
            registrar.RegisterSingleton<AvHomeWorkflow>();
            registrar.RegisterSingleton<AvOnboardingPageFactory>();
            registrar.RegisterSingleton<AvOnboardingRealtimePageFactory>();

            registrar.RegisterSingleton<ScanWorkflowState>();
            registrar.RegisterSingleton<IOnAccessScanControls, OnAccessScanControls>();
            registrar.RegisterSingleton<IScheduleFirstScanPromptPresenter, ScheduleFirstScanPromptPresenter>();
            registrar.RegisterSingleton<ICustomThreatDetailsDialogPresenter, CustomThreatDetailsDialogPresenter>();
            registrar.RegisterSingleton<IUSBScanEventsHandler, USBScanEventsHandler>();

            // Each of these hooks itself up when the container starts and lets go when it ends.
            registrar.AppendContainerScopeService<AvPresentationPlugin>();
            registrar.AppendContainerScopeService<AvPresentationTrackingDefinitions>();
            registrar.AppendContainerScopeService<AvTrayButtonAppender>();
            registrar.AppendContainerScopeService<AvDashboardBannerAppender>();
            registrar.AppendContainerScopeService<TrayStateService>();
            registrar.AppendContainerScopeService<ScanNotificationsService>();
            registrar.AppendContainerScopeService<AvUpdateNotificationService>();
            registrar.AppendContainerScopeService<ScheduleFirstScanPromptService>();
            registrar.AppendContainerScopeService<SystemMenuScanEventsHandler>();
            registrar.AppendContainerScopeService<USBScanEventsHandler>();
            registrar.AppendContainerScopeService<ScanWorkflowStateInitializer>();
        }
    }
}
