using System.Collections.Generic;
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Installer.Bootstrapper.Presentation.ViewModels;

/// <summary>
/// A selectable component; Checked is null while only some of its children are selected.
/// </summary>
public interface IInstallationComponentViewModel : IViewModel
{
    string Name { get; }

    bool? Checked { get; set; }

    IEnumerable<IInstallationComponentViewModel> Children { get; }
}
