using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Installer.Bootstrapper.Presentation.ViewModels;

/// <summary>
/// Window header with close, minimize and help commands and a contrast flag.
/// </summary>
public interface IHeaderViewModel : IViewModel
{
    IPresentationCommand CloseCommand { get; }

    IPresentationCommand MinimizeCommand { get; }

    IPresentationCommand HelpCommand { get; }

    bool IsContrast { get; }
}
