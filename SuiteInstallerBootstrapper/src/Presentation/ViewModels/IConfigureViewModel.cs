using Foundation.Sdk.Presentation.ViewModels.Commands;
using System.Collections.Generic;
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Installer.Bootstrapper.Presentation.ViewModels;

public interface IConfigureViewModel : IViewModel
{
    IPresentationCommand BackCommand { get; }

    IPresentationCommand ApplyCommand { get; }

    /// <summary>
    /// Top-level components; nested ones are reached through each component's Children.
    /// </summary>
    IEnumerable<IInstallationComponentViewModel> Components { get; }
}
