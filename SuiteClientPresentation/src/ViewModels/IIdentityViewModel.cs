/*
 * Identity page data: button text, a settable IsBusy flag and an activate command.
 */
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Presentation.ViewModels
{
    public interface IIdentityViewModel : INavigationPageViewModel
    {
        string IdentityButtonText { get; }

        bool IsBusy { get; set; }

        IPresentationCommand ActivateCommand { get; }
    }
}
