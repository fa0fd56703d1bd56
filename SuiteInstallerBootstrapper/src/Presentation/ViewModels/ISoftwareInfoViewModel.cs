using Foundation.Sdk.Presentation.ViewModels.Commands;
using System;
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Installer.Bootstrapper.Presentation.ViewModels;

public interface ISoftwareInfoViewModel : IViewModel
{
    string Name { get; }

    Guid Guid { get; }

    /// <summary>
    /// Each listed product has its own uninstall command.
    /// </summary>
    IPresentationCommand UninstallCommand { get; }
}
