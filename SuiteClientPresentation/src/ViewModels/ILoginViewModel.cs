/*
 * Login page data: settable email and password, an async sign-in command, and commands for forgot
 * password and account creation.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using System.Security;

namespace Suite.Client.Presentation.ViewModels
{
    public interface ILoginViewModel : IViewModel
    {
        string Email { get; set; }

        /// <summary>
        /// Password is a SecureString, not a string. Reading its characters requires marshalling,
        /// and the type is IDisposable.
        /// </summary>
        SecureString Password { get; set; }

        IAsyncPresentationCommand SignInCommand { get; }

        IPresentationCommand ForgotPasswordCommand { get; }

        IPresentationCommand CreateAccountCommand { get; }
    }
}
