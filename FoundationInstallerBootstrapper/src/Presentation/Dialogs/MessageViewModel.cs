/*
 * View model that carries the text shown in a message dialog, taken from a parameters record that
 * rejects a null message.
 */
#nullable disable
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels;

namespace Foundation.Installer.Bootstrapper.Presentation.Dialogs;

internal sealed class MessageViewModel : ViewModel, IMessageViewModel
{
    public MessageViewModel(MessageViewModelParameters parameters)
    {
        Message = parameters.Message;
    }

    public string Message { get; }
}

public record MessageViewModelParameters
{
    public MessageViewModelParameters(string message)
    {
        Check.NotNull(message, nameof(message));

        Message = message;
    }

    public string Message { get; }
}
