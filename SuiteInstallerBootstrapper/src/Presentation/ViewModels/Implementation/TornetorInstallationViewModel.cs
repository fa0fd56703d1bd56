/*
 * Shows a resource message about Tornetor and lets the user continue or cancel. Continue submits
 * this view model's workflow data to the workflow acceptor with the UninstallTornetor action.
 * Cancel first asks for confirmation in a message dialog and shuts the application down only if
 * the user confirms. The dialog and shutdown services are kept in fields because only the cancel
 * path uses them.
 */
using System.Globalization;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Installer.Bootstrapper.Presentation.Dialogs;
using Foundation.Sdk.Presentation;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Suite.Installer.Bootstrapper.Presentation.Workflows;
using Suite.Installer.Bootstrapper.Properties.Aura;

namespace Suite.Installer.Bootstrapper.Presentation.ViewModels.Implementation;

internal sealed class TornetorInstallationViewModel : ViewModel, ITornetorInstallationViewModel
{
	private readonly IMessageDialogService _messageDialogService;
	private readonly IApplicationControls _applicationControls;

	private readonly IWorkflowDataAcceptor _workflowDataAcceptor;

	public TornetorInstallationViewModel(
		IWorkflowDataAcceptor workflowDataAcceptor,
		IMessageDialogService messageDialogService,
		IApplicationControls applicationControls)
	{
		_messageDialogService = messageDialogService.NotNull();
		_workflowDataAcceptor = workflowDataAcceptor.NotNull();
		_applicationControls = applicationControls.NotNull();

		Message = string.Format(CultureInfo.CurrentCulture, Resources.TornetorInstallationPresent);

		ContinueCommand = new AsyncCommand(() => ContinueCommandExecute());
		CancelCommand = new AsyncCommand(() => CancelCommandExecute());
	}

	public string Message { get; }

	public IPresentationCommand ContinueCommand { get; }

	public IPresentationCommand CancelCommand { get; set; }

	private async Task ContinueCommandExecute()
		=> await _workflowDataAcceptor.SubmitAsync(WorkflowData.From(this) with { Action = WorkflowActions.UninstallTornetor }).ConfigureAwait(false);

	private async Task CancelCommandExecute()
	{
		// Shutdown runs only when ShowDialog returns true. The first custom button is labelled to
		// cancel the installation and the second to go back, and each carries its own tracking
		// key.
		if (_messageDialogService.ShowDialog(
				"Are you sure?",
				Resources.CancelInstallationConfirmationMessage,
				(TrackingKey)"dlg_close",
				new CustomDialogButtonParameters(Resources.Dialog_CancelInstallation, (TrackingKey)"btn_ok"),
				new CustomDialogButtonParameters(Resources.Dialog_GoBack, (TrackingKey)"btn_cancel")))
		{
			_applicationControls.Shutdown(0);
		}
	}
}
