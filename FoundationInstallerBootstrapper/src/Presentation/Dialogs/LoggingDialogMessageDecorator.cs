/*
 * Wraps another message dialog service and writes a log line before and after each dialog. Both
 * lines carry the same sequence number, so a request and its result can be matched in the log.
 */
#nullable disable
using System.Threading;
using Foundation.Annotations;
using Foundation.Installer.Common.Logging;
using Foundation.Sdk.Presentation.ViewModels.Tracking;

namespace Foundation.Installer.Bootstrapper.Presentation.Dialogs;

internal sealed class LoggingDialogMessageDecorator : IMessageDialogService
{
    private readonly IMessageDialogService _decoratee;
    private readonly ILogger _logger;
    private int _index;

    public LoggingDialogMessageDecorator(IMessageDialogService decoratee, ILogger logger)
    {
        Check.NotNull(decoratee, nameof(decoratee));
        Check.NotNull(logger, nameof(logger));

        _decoratee = decoratee;
        _logger = logger;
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
        // Interlocked.Increment gives each call a distinct number even across threads; the first
        // dialog is numbered 1.
        var currentIndex = Interlocked.Increment(ref _index);
        _logger.Log("Showing dialog {0}. Title: {1}. Message: {2}", currentIndex, title, message);

        var result = _decoratee.ShowDialog(title, message, placement, defaultCommandParameters,
            cancelCommandParameters, showCancel, cancellationToken);

        // If the wrapped call throws, no result line is written.
        _logger.Log("Dialog {0} show result: {1}", currentIndex, result);

        return result;
    }
}
