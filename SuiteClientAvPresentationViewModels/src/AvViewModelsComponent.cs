using Foundation.Composition;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.Composition;

namespace Suite.Client.Av.Presentation.ViewModels
{
    [ExtensionModule("Suite.Client.Presentation")]
    public sealed class AvViewModelsComponent : ViewModelsComponent
    {
        protected override void OnRegister(ICompositionRegistrar registrar)
        {
            // Registered as singletons, so one factory instance serves every consumer and must not
            // keep per-view state.
            registrar.RegisterSingleton<IQuarantineItemViewModelFactory, QuarantineItemViewModelFactory>();
            registrar.RegisterSingleton<IDriveInstanceViewModelsFactory, DriveInstanceViewModelsFactory>();
            registrar.RegisterSingleton<IScanReportPreviewViewModelFactory, ScanReportPreviewViewModelFactory>();

            // The scheduled-scan toggle joins the settings screen's toggles, as the VPN plugin's
            // toggle does; it is kept out of the scan, so it is registered here.
            registrar.AppendToSingletonCollection<IContainerScopeService, AvSettingsAppenderService>();
            registrar.RegisterTransient<ScheduleScanSettingsToggleViewModel>();

            // Base registration runs after these factory registrations.
            base.OnRegister(registrar);
        }
    }
}
