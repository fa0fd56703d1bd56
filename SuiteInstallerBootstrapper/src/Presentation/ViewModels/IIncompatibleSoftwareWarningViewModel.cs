using Foundation.Common.Collections;
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Installer.Bootstrapper.Presentation.ViewModels;

public interface IIncompatibleSoftwareWarningViewModel : IViewModel
{
    string Message { get; }

    /// <summary>
    /// Each listed entry carries its own uninstall command.
    /// </summary>
    IObservableReadOnlyCollection<ISoftwareInfoViewModel> SoftwareInfos { get; }
}
