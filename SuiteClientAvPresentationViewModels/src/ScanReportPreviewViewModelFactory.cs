/*
 * Creates scan report preview view models. It pairs the three services given to its constructor
 * with a performance workflow supplied on each call.
 */
using Foundation.Annotations;
using Suite.Client.Av.Presentation.Workflows.Performance;
using Suite.Client.Presentation.Workflows;

namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <inheritdoc cref="IScanReportPreviewViewModelFactory" />
    public class ScanReportPreviewViewModelFactory : IScanReportPreviewViewModelFactory
    {
        /// <summary>
        /// The default! initializers are always replaced in the constructor.
        /// </summary>
        private readonly IScanHistorian _scanHistorian = default!;
        private readonly ICurrentScanData _currentScanData = default!;
        private readonly IWorkflowManager _workflowManager = default!;

        /// <summary>
        /// ctr
        /// </summary>
        public ScanReportPreviewViewModelFactory(IScanHistorian scanHistorian, ICurrentScanData currentScanData, IWorkflowManager workflowManager)
        {
            // Arguments are stored without checks here. A null one only fails when Create passes
            // it to the view model constructor, which checks each.
            this._scanHistorian = scanHistorian;
            _currentScanData = currentScanData;
            _workflowManager = workflowManager;
        }

        /// <inheritdoc />
        public IScanReportPreviewViewModel Create(IPerformanceWorkflow performanceWorkflow)
        {
            // The view model takes its arguments in a different order from this constructor:
            // workflow manager second, current scan data last.
            return new ScanReportPreviewViewModel(this._scanHistorian, this._workflowManager, performanceWorkflow, this._currentScanData);
        }
    }
}
