/*
 * Shows a message as a custom dialog. It creates a message view model from the text through a
 * factory, wraps it with the title, placement and button parameters, and hands it to the dialog
 * presenter, whose boolean result it returns.
 */
using System.Threading;
using Foundation.Annotations;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Tracking;

namespace Foundation.Installer.Bootstrapper.Presentation.Dialogs;

internal sealed class MessageDialogService : IMessageDialogService
{
    private readonly ICustomDialogPresenter _dialogPresenter;
    private readonly IFactory<IMessageViewModel> _messageViewModelFactory;

    public MessageDialogService(
        ICustomDialogPresenter dialogPresenter,
        IFactory<IMessageViewModel> messageViewModelFactory)
    {
        Check.NotNull(dialogPresenter, nameof(dialogPresenter));
        Check.NotNull(messageViewModelFactory, nameof(messageViewModelFactory));

        _dialogPresenter = dialogPresenter;
        _messageViewModelFactory = messageViewModelFactory;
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
        var messageViewModelParameters = new MessageViewModelParameters(message);
        // A fresh view model is built for every call from the message text.
        var messageViewModel = _messageViewModelFactory.Create(
            ExplicitDependency.From(messageViewModelParameters, false));

        // When showCancel is false, the cancel button parameters are dropped and the single-button
        // overload is used.
        var contentParameters = showCancel
            ? CustomDialogParameters.Create((IViewModel)messageViewModel, title, placement, defaultCommandParameters,
                cancelCommandParameters)
            : CustomDialogParameters.Create((IViewModel)messageViewModel, title, placement, defaultCommandParameters);

        return _dialogPresenter.ShowDialog(contentParameters, cancellationToken);
    }
}
