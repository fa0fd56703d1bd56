/*
 * Result page for a scan without threats, holding the shared scan-details view model and a done
 * command.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface IScanResultNoThreatsViewModel : INavigationPageViewModel
    {
        IScanInfoViewModel Details { get; }
        IPresentationCommand DoneCommand { get; }
    }
}
