/*
 * Offers three startup choices. Each command copies this view model into WorkflowData with
 * WorkflowData.From, sets Action to Uninstall, Repair or Configure with a with-expression, and
 * submits the result to the injected workflow acceptor.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Installer.Bootstrapper.Presentation.Workflows;

namespace Suite.Installer.Bootstrapper.Presentation.ViewModels.Implementation;

	internal sealed class StartupPresentViewModel : ViewModel, IStartupPresentViewModel
	{
		public StartupPresentViewModel(IWorkflowDataAcceptor workflowDataAcceptor, Enablements enablements)
		{
			UninstallCommand = new AsyncCommand(() => workflowDataAcceptor.SubmitAsync(WorkflowData.From(this) with { Action = WorkflowActions.Uninstall }));
			RepairCommand = new AsyncCommand(() => workflowDataAcceptor.SubmitAsync(WorkflowData.From(this) with { Action = WorkflowActions.Repair }));
			// Unlike Uninstall and Repair, Modify also gets enablements.CanSelectFeatures as a
			// second argument, which ties its availability to whether features can be selected.
			ModifyCommand = new AsyncCommand(() => workflowDataAcceptor.SubmitAsync(WorkflowData.From(this) with { Action = WorkflowActions.Configure }), enablements.CanSelectFeatures);
		}

		public IPresentationCommand UninstallCommand { get; }
			
		public IPresentationCommand RepairCommand { get; }
		
		public IPresentationCommand ModifyCommand { get; }
	}
