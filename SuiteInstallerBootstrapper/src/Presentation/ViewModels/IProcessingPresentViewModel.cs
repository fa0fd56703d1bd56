using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Installer.Bootstrapper.Presentation.ViewModels;

public interface IProcessingPresentViewModel : IProcessingViewModel
{
    /// <summary>
    /// Only this processing variant carries a title.
    /// </summary>
    string Title { get; }
}
