/*
 * Shows plain-text message dialogs in a normal and a critical variant. Both wrap the message in
 * MessageViewModelParameters and create a fresh view model through the factory for every call.
 * They then build CustomDialogParameters with one or two buttons and pass them, with the
 * cancellation token, to the shared dialog presenter. The class keeps no per-call state, which
 * suits its singleton registration.
 */
using Foundation.Annotations;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using System.Threading;

namespace Suite.Client.Presentation.ViewModels.Dialogs
{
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

		public bool ShowDialog(string title, string message, TrackingKey placement, CustomDialogButtonParameters defaultCommandParameters, CustomDialogButtonParameters cancelCommandParameters, bool showCancel, CancellationToken cancellationToken = default)
		{
			var messageDialogParameters = new MessageViewModelParameters(message);

			var model = _messageViewModelFactory.Create(ExplicitDependency.From(messageDialogParameters));

			// When showCancel is false, cancelCommandParameters is never used; the extension
			// overloads pass CustomDialogButtonParameters.Empty in that case.
			var parameters = showCancel
				? CustomDialogParameters.Create(model, title, placement, defaultCommandParameters, cancelCommandParameters)
				: CustomDialogParameters.Create(model, title, placement, defaultCommandParameters);

			return _dialogPresenter.ShowDialog(parameters, cancellationToken);
		}

		/// <summary>
		/// Follows the same steps as ShowDialog, differing only in CreateCritical and
		/// ShowCriticalDialog, so changes to one method usually need the same change in the other.
		/// </summary>
		public bool ShowCriticalDialog(string title, string message, TrackingKey placement, CustomDialogButtonParameters defaultCommandParameters, CustomDialogButtonParameters cancelCommandParameters, bool showCancel, CancellationToken cancellationToken = default)
		{
			var messageDialogParameters = new MessageViewModelParameters(message);

			var model = _messageViewModelFactory.Create(ExplicitDependency.From(messageDialogParameters));

			var parameters = showCancel
				? CustomDialogParameters.CreateCritical(model, title, placement, defaultCommandParameters, cancelCommandParameters)
				: CustomDialogParameters.CreateCritical(model, title, placement, defaultCommandParameters);

			return _dialogPresenter.ShowCriticalDialog(parameters, cancellationToken);
		}
	}
}
