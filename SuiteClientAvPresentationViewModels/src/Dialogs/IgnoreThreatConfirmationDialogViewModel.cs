/*
 * Asks the user to confirm ignoring one quarantined item and closes with the outcome. The confirm
 * command takes one of two paths, chosen by ReportFalsePositive. When it is set, a report dialog
 * is built for the item and shown. Otherwise the quarantine is asked to ignore the item. The
 * dialog closes with true only when the chosen step reports success. The cancel command closes
 * with false and leaves the quarantine untouched.
 */
namespace Suite.Client.Av.Presentation.ViewModels.Dialogs
{
	using System.Threading;
	using System.Threading.Tasks;
	using Foundation.Annotations;
	using Foundation.Composition.Lifetimes;
	using Foundation.Sdk.Composition;
	using Foundation.Sdk.Presentation.ViewModels.Commands;
	using Foundation.Sdk.Presentation.ViewModels.Dialogs;
	using Suite.Client.Av.Presentation.ViewModels;
	using Suite.Common.Av.Communication;

	internal sealed class IgnoreThreatConfirmationDialogViewModel : DialogViewModel, IIgnoreThreatConfirmationDialogViewModel
	{
		private readonly Av.IQuarantine quarantine;

		private readonly IQuarantinedItem quarantinedItem;

		private readonly IFactory<IReportFalsePositiveDialogViewModel> reportFalsePositiveDialogViewModelFactory;

		private readonly IDialogService dialogService;

		private bool reportFalsePositive;

		private readonly IPresentationCommand confirmCommand;

		private readonly IPresentationCommand cancelCommand;

		public IPresentationCommand ConfirmCommand
		{
			get
			{
				return confirmCommand;
			}
		}

		public IPresentationCommand CancelCommand
		{
			get
			{
				return cancelCommand;
			}
		}

		public bool ReportFalsePositive
		{
			get
			{
				return reportFalsePositive;
			}
			set
			{
				// RaisePropertySet runs only when SetProperty returns true, so setting the value
				// it already holds does not raise it again.
				if (SetProperty(ref reportFalsePositive, value, null))
				{
					RaisePropertySet(value);
				}
			}
		}

		public IgnoreThreatConfirmationDialogViewModel(Av.IQuarantine quarantine, IQuarantinedItem quarantinedItem, IFactory<IReportFalsePositiveDialogViewModel> reportFalsePositiveDialogViewModelFactory, IDialogService dialogService)
		{
			// Each dependency is checked before any field is assigned, so a null argument stops
			// construction before a command exists.
			Check.NotNull(quarantine, "quarantine");
			Check.NotNull(quarantinedItem, "quarantinedItem");
			Check.NotNull(reportFalsePositiveDialogViewModelFactory, "reportFalsePositiveDialogViewModelFactory");
			Check.NotNull(dialogService, "dialogService");
			this.quarantine = quarantine;
			this.quarantinedItem = quarantinedItem;
			this.reportFalsePositiveDialogViewModelFactory = reportFalsePositiveDialogViewModelFactory;
			this.dialogService = dialogService;
			// Confirm is wrapped as an asynchronous command because one of its branches awaits the
			// quarantine. Cancel is plain synchronous work.
			confirmCommand = new AsyncCommand(ConfirmAsync);
			cancelCommand = new DelegateCommand(Cancel);
		}

		private async Task ConfirmAsync(object parameter)
		{
			bool confirmed;
			// The branches are exclusive. When reporting is chosen, IgnoreAsync is not called
			// here, and the report dialog's result alone decides whether this dialog closes.
			if (ReportFalsePositive)
			{
				IReportFalsePositiveDialogViewModel reportDialog = reportFalsePositiveDialogViewModelFactory.Create(ExplicitDependency.From(quarantinedItem, false));
				// A default token is passed, so nothing here can cancel the report dialog once it
				// is shown.
				confirmed = dialogService.ShowDialog(reportDialog, default(CancellationToken));
			}
			else
			{
				// ConfigureAwait(false) means the Close call below is not required to resume on
				// the captured context.
				confirmed = await quarantine.IgnoreAsync(quarantinedItem).ConfigureAwait(false);
			}
			// On a false result the dialog stays open, so the user can try again or cancel.
			if (confirmed)
			{
				Close(true);
			}
		}

		private void Cancel()
		{
			Close(false);
		}
	}
}
