using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Installer.Bootstrapper;
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Installer.Bootstrapper.Presentation.ViewModels;

public interface IErrorViewModel : IViewModel
{
    /// <summary>
    /// The plan action the failure belongs to, such as Uninstall.
    /// </summary>
    PlanAction Action { get; }

    string Title { get; }

    string Subtitle { get; }

    IPresentationCommand CloseCommand { get; }

    IPresentationCommand DiagnosticsCommand { get; }

    bool ShowDiagnostics { get; }
}
