/*
 * Identity activation page on INavigationPageViewModel: settable first and last names, an async
 * SubmitCommand and a synchronous BackCommand.
 */
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Presentation.ViewModels
{
    public interface IIdentityActivationViewModel : INavigationPageViewModel
    {
        string FirstName { get; set; }

        string LastName { get; set; }

        IAsyncPresentationCommand SubmitCommand { get; }

        IPresentationCommand BackCommand { get; }
    }
}
