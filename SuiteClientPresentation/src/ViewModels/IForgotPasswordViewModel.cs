/*
 * Forgot-password page data: a settable Email, plus commands to send the reset link and to go
 * back.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Presentation.ViewModels
{
    public interface IForgotPasswordViewModel : IViewModel
    {
        string Email { get; set; }

        IPresentationCommand SendResetLinkCommand { get; }

        IPresentationCommand BackCommand { get; }
    }
}
