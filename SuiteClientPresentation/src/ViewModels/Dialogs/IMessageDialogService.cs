/*
 * Message dialogs in ordinary and critical variants with identical parameters. Both take title and
 * message text, a tracking placement, separate button parameters for the default and cancel
 * buttons, and a flag for whether cancel is shown. Each returns a bool and accepts an optional
 * cancellation token, which never cancels when omitted.
 */
using Foundation.Sdk.Presentation.ViewModels.Dialogs;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using System.Threading;

namespace Suite.Client.Presentation.ViewModels.Dialogs
{
    public interface IMessageDialogService
    {
        bool ShowDialog(string title, string message, TrackingKey placement, CustomDialogButtonParameters defaultCommandParameters, CustomDialogButtonParameters cancelCommandParameters, bool showCancel, CancellationToken cancellationToken = default);

        bool ShowCriticalDialog(string title, string message, TrackingKey placement, CustomDialogButtonParameters defaultCommandParameters, CustomDialogButtonParameters cancelCommandParameters, bool showCancel, CancellationToken cancellationToken = default);
    }
}
