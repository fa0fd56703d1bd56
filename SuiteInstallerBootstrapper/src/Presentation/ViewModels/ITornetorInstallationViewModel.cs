using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Installer.Bootstrapper.Presentation.ViewModels;

public interface ITornetorInstallationViewModel : IViewModel
{
    string Message { get; }

    /// <summary>
    /// Continue and cancel are the two choices offered with the message.
    /// </summary>
    IPresentationCommand ContinueCommand { get; }

    IPresentationCommand CancelCommand { get; }
}
