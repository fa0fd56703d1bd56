/*
 * Wraps another message dialog service so that every dialog request is routed through the UI
 * thread scheduler instead of running on the caller's thread.
 */
using System.Threading;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.ViewModels.Tracking;

namespace Foundation.Installer.Bootstrapper.Presentation.Dialogs;

internal sealed class UIThreadedMessageDialogServiceDecorator : IMessageDialogService
{
    private readonly IMessageDialogService _messageDialogService;
    private readonly IUIThreadScheduler _uiThreadScheduler;

    public UIThreadedMessageDialogServiceDecorator(
        IMessageDialogService messageDialogService,
        IUIThreadScheduler uiThreadScheduler)
    {
        _messageDialogService = Check.NotNull(messageDialogService, nameof(messageDialogService));
        _uiThreadScheduler = Check.NotNull(uiThreadScheduler, nameof(uiThreadScheduler));
    }

    public bool ShowDialog(
        string title,
        string message,
        TrackingKey placement,
        CustomDialogButtonParameters? defaultCommandParameters,
        CustomDialogButtonParameters? cancelCommandParameters,
        bool showCancel,
        CancellationToken cancellationToken = default)
    {
        // Invoke returns the wrapped call's boolean, so the caller receives the dialog outcome as
        // if it had called the inner service directly; the arguments are captured by the lambda.
        return _uiThreadScheduler.Invoke(() =>
            _messageDialogService.ShowDialog(title, message, placement, defaultCommandParameters,
                cancelCommandParameters, showCancel, cancellationToken));
    }
}
