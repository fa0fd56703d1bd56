/*
 * Runs the dialog in which the user reports a quarantined item as a false positive, with an
 * optional note. The report command sends the item and note through the quarantine's
 * ignore-and-report call and closes the dialog with true on success; on failure it shows the
 * returned text in ErrorMessage and stays open. Cancel closes with false, and the privacy policy
 * command opens a browser. ErrorMessage is cleared before each attempt and whenever the note
 * changes.
 */
using System.Threading.Tasks;

using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Dialogs;

using Suite.Client.Av;
using Suite.Common.Browser;

namespace Suite.Client.Av.Presentation.ViewModels.Dialogs
{
	internal sealed class ReportFalsePositiveDialogViewModel : DialogViewModel, IReportFalsePositiveDialogViewModel
	{
		private readonly IQuarantine quarantine;
		private readonly Suite.Common.Av.Communication.IQuarantinedItem quarantinedItem;
		private string errorMessage;
		private string userNote;

		private readonly IAsyncPresentationCommand reportCommand;
		private readonly IPresentationCommand cancelCommand;
		private readonly IPresentationCommand privacyPolicyCommand;

		public ReportFalsePositiveDialogViewModel(
			IQuarantine quarantine,
			Suite.Common.Av.Communication.IQuarantinedItem quarantinedItem,
			IBrowserService browserService,
			Suite.Common.Browser.IExternalUrlsSource externalUrlsSource)
		{
			Check.NotNull(quarantine, nameof(quarantine));
			Check.NotNull(quarantinedItem, nameof(quarantinedItem));
			Check.NotNull(browserService, nameof(browserService));
			Check.NotNull(externalUrlsSource, nameof(externalUrlsSource));

			this.quarantine = quarantine;
			this.quarantinedItem = quarantinedItem;
			this.errorMessage = string.Empty;
			this.userNote = string.Empty;
			this.reportCommand = new AsyncCommand(this.HandleReportCommandAsync);
			this.cancelCommand = new DelegateCommand(() => this.Close(false));
			// The privacy policy URL is read from the source each time the command runs, not once
			// at construction.
			this.privacyPolicyCommand = new DelegateCommand(() => browserService.OpenUrl(externalUrlsSource.GetPrivacyPolicyUrl()));
		}

		public IAsyncPresentationCommand ReportCommand
		{
			get { return this.reportCommand; }
		}

		public IPresentationCommand CancelCommand
		{
			get { return this.cancelCommand; }
		}

		public IPresentationCommand PrivacyPolicyCommand
		{
			get { return this.privacyPolicyCommand; }
		}

		public string ErrorMessage
		{
			get
			{
				return this.errorMessage;
			}

			set
			{
				if (this.SetProperty(ref this.errorMessage, value))
				{
					this.RaisePropertySet(value);
				}
			}
		}

		public string UserNote
		{
			get
			{
				return this.userNote;
			}

			set
			{
				if (this.SetProperty(ref this.userNote, value))
				{
					this.RaisePropertySet(value);
					// Editing the note clears any error left by a failed attempt.
					this.ResetSentResultIfNeeded();
				}
			}
		}

		private async Task HandleReportCommandAsync(object parameter)
		{
			// Clears the previous failure's text before the new attempt starts.
			this.ResetSentResultIfNeeded();

			// Item1 is the success flag and Item2 is the error text shown when it is false.
			var result = await this.quarantine.IgnoreAndReportAsync(this.quarantinedItem, this.UserNote).ConfigureAwait(false);
			if (!result.Item1)
			{
				this.ErrorMessage = result.Item2;
			}
			else
			{
				this.Close(true);
			}
		}

		/// <summary>
		/// Assigns through the property, so a change notification is raised only when an error was
		/// actually showing.
		/// </summary>
		private void ResetSentResultIfNeeded()
		{
			this.ErrorMessage = string.Empty;
		}
	}
}
