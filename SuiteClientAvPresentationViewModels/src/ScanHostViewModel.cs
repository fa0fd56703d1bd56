/*
 * Hosts the scan workflow and shows whatever view model that workflow puts in the Scan region.
 * Initialization subscribes to the workflow's Exited event and then runs the workflow with the
 * injected WorkflowData as an explicit dependency. Region content arrives through the registration
 * made in ProvideSubscriptions and replaces Content. When the workflow exits, data built from this
 * host is submitted to the acceptor. Cleanup unsubscribes before telling the workflow's navigator
 * to exit.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Av.Presentation.Workflows.Scan;
using Suite.Client.Presentation.ViewModels;
using Suite.Client.Presentation.Workflows;

namespace Suite.Client.Av.Presentation.ViewModels
{
	internal sealed class ScanHostViewModel : ViewModel,
		IScanHostViewModel
	{
		private readonly IRegionManager _regionManager;
		private readonly IWorkflowManager _workflowManager;
		private readonly IScanWorkflow _scanWorkflow;
		private readonly IWorkflowDataAcceptor _workflowDataAcceptor;
		private readonly WorkflowData _workflowData;

		public ScanHostViewModel(
			IRegionManager regionManager,
			IWorkflowManager workflowManager,
			IScanWorkflow scanWorkflow,
			IWorkflowDataAcceptor workflowDataAcceptor,
			WorkflowData workflowData)
		{
			_regionManager = regionManager;
			_workflowManager = workflowManager;
			_scanWorkflow = scanWorkflow;
			_workflowDataAcceptor = workflowDataAcceptor;
			_workflowData = workflowData;
		}

		public IViewModel Content
		{
			get => _content;

			private set
			{
				// The outgoing view model is cleaned up before the new one is stored, so each
				// replaced view model gets its Cleanup call.
				_content?.Cleanup();

				SetProperty(ref _content, value);
			}
		}

		protected override async void OnInitialize()
		{
			// The handler is attached before the workflow runs, so an exit during the run is
			// observed.
			_scanWorkflow.Exited += _onWorkflowExited;
			await _workflowManager.RunAsync(_scanWorkflow, ExplicitDependency.From(_workflowData, canOverrideRegistration: false)).ConfigureAwait(false);
		}

		protected override void OnCleanup()
		{
			// Detaching first means any Exited raised by the ExitWorkflow call below no longer
			// reaches the submit handler.
			_scanWorkflow.Exited -= _onWorkflowExited;
			_scanWorkflow.Navigator.ExitWorkflow();
		}

		protected override IEnumerable<IDisposable> ProvideSubscriptions()
		{
			// Each view model pushed to the Scan region is routed to Content.
			yield return _regionManager.RegisterRegion(AvNavigationRegions.Scan, _setRegionContent);
		}

		private async void _onWorkflowExited(object? d, EventArgs e)
		{
			// Data is built from this host when the workflow exits.
			await _workflowDataAcceptor.SubmitAsync(WorkflowData.From(this)).ConfigureAwait(false);
		}

		private void _setRegionContent(IViewModel d)
		{
			Content = d;
		}

		private IViewModel? _content;
	}
}
