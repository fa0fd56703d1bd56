/*
 * Email-confirmed page whose only member is a command that opens the dashboard.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Presentation.ViewModels
{
    public interface IEmailConfirmedViewModel : IViewModel
    {
        IPresentationCommand OpenDashboardCommand { get; }
    }
}
