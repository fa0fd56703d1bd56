using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Installer.Bootstrapper.Presentation.ViewModels;

/// <summary>
/// Adds nothing to IProcessingViewModel; only the type tells the screens apart.
/// </summary>
public interface IProcessingNotPresentViewModel : IProcessingViewModel
{
}
