/*
 * Drives a quick-scan tab and exposes a child preview view model built from the performance
 * workflow. Its command sets the shared scan settings to a quick scan, then submits a start-scan
 * request to the workflow data acceptor. The order of those two steps matters because the settings
 * object is injected and shared.
 */
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Av;
using Suite.Client.Av.Presentation.ViewModels;
using Suite.Client.Av.Presentation.Workflows.Performance;
using Suite.Client.Av.Presentation.Workflows.Scan;
using Suite.Client.Presentation.ViewModels.Menu;
using Suite.Client.Presentation.Workflows;
using Suite.Common.Av;
using System.Threading.Tasks;

namespace Suite.Client.Av.Presentation.ViewModels.Tabs
{
    internal sealed class QuickScanViewModel : ViewModel, IQuickScanViewModel
    {
        private readonly IWorkflowDataAcceptor _workflowDataAcceptor;
        private readonly IScanSettings _scanSettings;
        private readonly IPresentationCommand _startScanCommand;
        private readonly IScanReportPreviewViewModel _scanReportPreviewViewModel;

        public QuickScanViewModel(
            IWorkflowDataAcceptor workflowDataAcceptor,
            IScanSettings scanSettings,
            IScanReportPreviewViewModelFactory scanReportPreviewViewModelFactory,
            IPerformanceWorkflow performanceWorkflow)
        {
            Check.NotNull(workflowDataAcceptor, nameof(workflowDataAcceptor));
            Check.NotNull(scanSettings, nameof(scanSettings));
            Check.NotNull(scanReportPreviewViewModelFactory, nameof(scanReportPreviewViewModelFactory));

            _workflowDataAcceptor = workflowDataAcceptor;
            _scanSettings = scanSettings;
            // The preview is created once here and kept for the view model's lifetime, so the
            // child property always returns the same instance.
            _scanReportPreviewViewModel = scanReportPreviewViewModelFactory.Create(performanceWorkflow);
            _startScanCommand = new AsyncCommand(ExecuteStartScanCommand);
        }

        public IPresentationCommand StartScanCommand => _startScanCommand;

        [Child]
        public IScanReportPreviewViewModel ScanReportPreviewViewModel => _scanReportPreviewViewModel;

        public string Header => "Quick Scan";

        private async Task ExecuteStartScanCommand()
        {
            // The scan type is written before submitting, so the settings already say Quick when
            // the start-scan data reaches the acceptor.
            _scanSettings.ScanType = OnDemandScanType.Quick;

            // The with expression copies the data built from this view model with only Action
            // replaced; nothing follows the await, so the continuation does not need the captured
            // context.
            await _workflowDataAcceptor.SubmitAsync(WorkflowData.From(this) with
            {
                Action = ScanWorkflowActions.StartScan
            }).ConfigureAwait(false);
        }
    }
}
