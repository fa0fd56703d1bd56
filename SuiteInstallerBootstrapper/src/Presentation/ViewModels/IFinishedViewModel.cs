using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Installer.Bootstrapper.Presentation.ViewModels;

public interface IFinishedViewModel : IViewModel
{
    string Title { get; }

    /// <summary>
    /// May be empty, as after a plain successful install.
    /// </summary>
    string Subtitle { get; }

    IPresentationCommand DoneCommand { get; }
}
