using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Installer.Bootstrapper.Presentation.ViewModels;

public interface IInstallationFinishedViewModel : IViewModel
{
    /// <summary>
    /// Unlike IFinishedViewModel, this screen shows no title or subtitle.
    /// </summary>
    IPresentationCommand DoneCommand { get; }
}
