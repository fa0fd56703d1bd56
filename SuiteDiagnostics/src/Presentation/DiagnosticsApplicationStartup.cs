using Foundation.Annotations;
using Foundation.Sdk.Presentation;
using Suite.Diagnostics.Presentation.ViewModels;

namespace Suite.Diagnostics.Presentation;

/// <summary>
/// Opens the start screen once the main window and its view model exist.
/// </summary>
internal sealed class DiagnosticsApplicationStartup : IApplicationStartup
{
    private readonly INavigationService navigationService;

    public DiagnosticsApplicationStartup(INavigationService navigationService)
    {
        this.navigationService = Check.NotNull(navigationService, nameof(navigationService));
    }

    public void Run()
    {
        this.navigationService.Navigate<IWizardMainViewModel>();
    }
}
