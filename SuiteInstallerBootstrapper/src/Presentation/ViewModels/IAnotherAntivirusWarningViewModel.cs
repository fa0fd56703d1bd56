using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Installer.Bootstrapper.Presentation.ViewModels;

public interface IAnotherAntivirusWarningViewModel : IViewModel
{
    string Message { get; }

    /// <summary>
    /// This screen offers only two choices: skip or retry.
    /// </summary>
    IPresentationCommand SkipCommand { get; }

    IPresentationCommand RetryCommand { get; }
}
