/*
 * Card for one on-demand scan type, carrying that OnDemandScanType value plus open and info
 * commands.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Common.Av;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface IScanTypeCardViewModel : IViewModel
    {
        OnDemandScanType ScanType { get; }

        IPresentationCommand OpenCommand { get; }

        IPresentationCommand InfoCommand { get; }
    }
}
