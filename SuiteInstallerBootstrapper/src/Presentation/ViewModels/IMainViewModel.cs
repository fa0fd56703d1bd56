using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Installer.Bootstrapper.Presentation.ViewModels;

/// <summary>
/// The main window: its header, the main region and the modal overlay region.
/// </summary>
public interface IMainViewModel : IViewModel
{
    IHeaderViewModel Header { get; }

    IViewModel Content { get; }

    IViewModel ModalOverlay { get; }
}
