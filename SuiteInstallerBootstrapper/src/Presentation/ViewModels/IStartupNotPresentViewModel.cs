using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Installer.Bootstrapper.Presentation.ViewModels;

/// <summary>
/// Start screen offering install or configure, with a footer text.
/// </summary>
public interface IStartupNotPresentViewModel : IViewModel
{
    IPresentationCommand InstallCommand { get; }

    IPresentationCommand ConfigureCommand { get; }

    string FooterText { get; }
}
