using System.Threading;
using Foundation.Sdk.Presentation.ViewModels.Tracking;

namespace Foundation.Installer.Bootstrapper.Presentation.Dialogs;

public interface IMessageDialogService
{
    /// <summary>
    /// Shows a message in a modal dialog and returns true when the default button closes it.
    /// </summary>
    bool ShowDialog(
        string title,
        string message,
        TrackingKey placement,
        CustomDialogButtonParameters? defaultCommandParameters,
        CustomDialogButtonParameters? cancelCommandParameters,
        bool showCancel,
        CancellationToken cancellationToken = default);
}
