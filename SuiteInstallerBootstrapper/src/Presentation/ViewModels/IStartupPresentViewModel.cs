using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Installer.Bootstrapper.Presentation.ViewModels;

/// <summary>
/// Start screen offering uninstall, repair or modify.
/// </summary>
public interface IStartupPresentViewModel : IViewModel
{
    IPresentationCommand UninstallCommand { get; }

    IPresentationCommand RepairCommand { get; }

    IPresentationCommand ModifyCommand { get; }
}
