/*
 * Profile page data: devices, email, expiry and plan as settable strings, expired and logged-in
 * flags, and commands to delete the account, log out and manage. Devices and Expiry are strings,
 * so any count or date formatting happens before they are set.
 */
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Presentation.ViewModels
{
    public interface IProfileViewModel : INavigationPageViewModel
    {
        IPresentationCommand DeleteAccountCommand { get; }

        string Devices { get; set; }

        string Email { get; set; }

        string Expiry { get; set; }

        bool IsExpired { get; set; }

        bool IsUserLoggedIn { get; set; }

        IPresentationCommand LogoutCommand { get; }

        IPresentationCommand ManageCommand { get; }

        string Plan { get; set; }
    }
}
