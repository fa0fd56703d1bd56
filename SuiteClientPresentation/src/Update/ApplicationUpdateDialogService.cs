/*
 * Asks the user whether to install a pending application update and starts the install if they
 * accept. It reads the update details from the injected update source and builds the prompt text.
 * The prompt is shown through the message dialog service with Update and Later buttons. The result
 * tells the caller whether installation was started.
 */
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Suite.Client.Presentation.ViewModels.Dialogs;
using Suite.Client.Update;
using System.Threading;

namespace Suite.Client.Presentation.Update
{
	internal sealed class ApplicationUpdateDialogService : IApplicationUpdateDialogService
	{
		private readonly IMessageDialogService _messageDialogService;
		private readonly IApplicationUpdate _applicationUpdate;

		public ApplicationUpdateDialogService(
			IMessageDialogService messageDialogService,
			IApplicationUpdate applicationUpdate)
		{
			_messageDialogService = Check.NotNull(messageDialogService, nameof(messageDialogService));
			_applicationUpdate = Check.NotNull(applicationUpdate, nameof(applicationUpdate));
		}

		public bool ShowDialog()
		{
			// With no details there is nothing to offer, so no dialog is shown and false is
			// returned.
			if (_applicationUpdate.Details == null)
			{
				return false;
			}

			// A null or empty custom message falls back to a generated prompt that names the
			// version.
			var message = string.IsNullOrEmpty(_applicationUpdate.Details.Message)
				? $"A new version {_applicationUpdate.Details.Version} of the Harborline Desk is available! Would you like to install it?"
				: _applicationUpdate.Details.Message;
			// This resolves to the extension overload that takes two buttons, so showCancel is
			// true; CancellationToken.None means nothing outside can close the dialog.
			var update = _messageDialogService.ShowDialog(
				"Update Harborline Desk",
				message,
				(TrackingKey)"ApplicationUpdateDialogService.ShowDialog",
				new CustomDialogButtonParameters("Update", (TrackingKey)"ApplicationUpdateDialogService.ShowDialog.Update"),
				new CustomDialogButtonParameters("Later", (TrackingKey)"ApplicationUpdateDialogService.ShowDialog.Later"),
				CancellationToken.None);

			// Install runs only when the dialog returns true, and true is returned only after it
			// has been called.
			if (update)
			{
				_applicationUpdate.Install();
				return true;
			}

			return false;
		}
	}
}
