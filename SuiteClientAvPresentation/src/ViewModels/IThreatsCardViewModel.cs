/*
 * Threats card with open and info commands, a quarantined count and status text; the view can set
 * none of them.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface IThreatsCardViewModel : IViewModel
    {
        IPresentationCommand OpenCommand { get; }

        IPresentationCommand InfoCommand { get; }

        int QuarantinedCount { get; }

        string StatusMessage { get; }
    }
}
