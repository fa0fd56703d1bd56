using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Installer.Bootstrapper.Presentation.ViewModels;

/// <summary>
/// The progress screen shared by installing and by changing an installed product.
/// </summary>
public interface IProcessingViewModel : IViewModel
{
    string StatusMessage { get; }

    double Progress { get; }
}
