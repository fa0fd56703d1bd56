using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Presentation.ViewModels
{
    /// <summary>
    /// The privacy page; its command starts the companion VPN app.
    /// </summary>
    public interface IPrivacyViewModel : INavigationPageViewModel
    {
        IAsyncPresentationCommand ActivateCommand { get; }
    }
}
