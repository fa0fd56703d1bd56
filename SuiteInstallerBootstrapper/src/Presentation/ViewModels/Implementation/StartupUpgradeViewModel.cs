/*
 * Offers a single install choice at startup. InstallCommand copies this view model into
 * WorkflowData, sets Action to Install with a with-expression, and hands the result to the
 * workflow acceptor asynchronously.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Installer.Bootstrapper.Presentation.Workflows;

namespace Suite.Installer.Bootstrapper.Presentation.ViewModels.Implementation;

	internal sealed class StartupUpgradeViewModel : ViewModel, IStartupUpgradeViewModel
	{
		public StartupUpgradeViewModel(IWorkflowDataAcceptor workflowDataAcceptor)
		{	
			InstallCommand = new AsyncCommand(() => workflowDataAcceptor.SubmitAsync(WorkflowData.From(this) with { Action = WorkflowActions.Install }));
		}

		public IPresentationCommand InstallCommand { get; }
	}
