/*
 * Immutable input for the message view model, created per dialog by MessageDialogService; a null
 * message throws.
 */
using Foundation.Annotations;

namespace Suite.Client.Presentation.ViewModels.Dialogs
{
	public record MessageViewModelParameters
	{
		public string Message { get; }
		public MessageViewModelParameters(string message)
		{
			Check.NotNull(message, nameof(message));

			Message = message;
		}
	}
}
