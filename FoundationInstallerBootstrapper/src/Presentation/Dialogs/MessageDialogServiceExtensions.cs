/*
 * Shortcut overloads for showing a message dialog: passing cancel button parameters turns the
 * cancel button on, and leaving them out turns it off.
 */
using System.Threading;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels.Tracking;

namespace Foundation.Installer.Bootstrapper.Presentation.Dialogs;

public static class MessageDialogServiceExtensions
{
    public static bool ShowDialog(
        this IMessageDialogService service,
        string title,
        string message,
        TrackingKey placement,
        CustomDialogButtonParameters defaultCommandParameters,
        CustomDialogButtonParameters cancelCommandParameters,
        CancellationToken cancellationToken = default)
    {
        Check.NotNull(service, nameof(service));

        // Always requests the cancel button.
        return service.ShowDialog(title, message, placement, defaultCommandParameters, cancelCommandParameters, true,
            cancellationToken);
    }

    public static bool ShowDialog(
        this IMessageDialogService service,
        string title,
        string message,
        TrackingKey placement,
        CustomDialogButtonParameters defaultCommandParameters,
        CancellationToken cancellationToken = default)
    {
        Check.NotNull(service, nameof(service));

        // Passes CustomDialogButtonParameters.Empty with showCancel false; MessageDialogService
        // ignores the cancel parameters in that case.
        return service.ShowDialog(title, message, placement, defaultCommandParameters, CustomDialogButtonParameters.Empty,
            false, cancellationToken);
    }
}
