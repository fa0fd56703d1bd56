/*
 * Drives the on-demand scan screen. When run, it subscribes to the scan completion and
 * cancellation events, then either shows the scan progress page or leaves the workflow at once,
 * depending on the current scan and engine state. Later page submissions carry actions that are
 * forwarded to the scan controls as stop, resume or pause requests, each with the UI reason. The
 * event subscriptions made in OnRunAsync are removed in OnExit, so the two must stay paired.
 */
using System.Threading.Tasks;
using System.Globalization;
using NLog;
using Calvotor.Abstractions;
using Calvotor.Abstractions.OnDemandScan;
using Calvotor.Abstractions.Engine;
using Suite.Common.Av;
using Suite.Client.Account;
using Suite.Client.Av.Presentation.ViewModels;
using Suite.Client.Presentation.Workflows;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Presentation;

namespace Suite.Client.Av.Presentation.Workflows.Scan
{
    internal sealed partial class ScanWorkflow : PremiumWorkflow, IScanWorkflow
    {
        /// <summary>
        /// Static, so one logger named after this class is shared by every instance.
        /// </summary>
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        private readonly IScanControls _scanControls;
        private readonly IAntivirusStatusInfo _statusInfo;
        private readonly IScanEvents _scanEvents;

        private readonly ScanWorkflowState _workflowState;
        private readonly IUIThreadScheduler _threadScheduler;

        public ScanWorkflow(
            IRegionLeasing regionLeasing,
            IAuthStateService authStateService,
            IScanControls scanControls,
            IAntivirusStatusInfo statusInfo,
            IScanEvents scanEvents,
            ScanWorkflowState workflowState,
            IUIThreadScheduler threadScheduler)
            : base(regionLeasing, authStateService)
        {
            Check.NotNull(regionLeasing, nameof(regionLeasing));
            Check.NotNull(authStateService, nameof(authStateService));
            Check.NotNull(scanControls, nameof(scanControls));
            Check.NotNull(statusInfo, nameof(statusInfo));
            Check.NotNull(scanEvents, nameof(scanEvents));
            Check.NotNull(workflowState, nameof(workflowState));
            Check.NotNull(threadScheduler, nameof(threadScheduler));

            _scanControls = scanControls;
            _statusInfo = statusInfo;
            _scanEvents = scanEvents;
            _workflowState = workflowState;
            _threadScheduler = threadScheduler;
        }

        /// <summary>
        /// The scan workflow is shown in the AV scan navigation region, not in the main
        /// presentation region that the settings and USB workflows use.
        /// </summary>
        public override Region Region => AvNavigationRegions.Scan;

        protected override Task OnRunAsync(params Foundation.Composition.Lifetimes.ExplicitDependency[] dependencies)
        {
            _logger.Trace(CultureInfo.InvariantCulture, $"", "");
            // These handlers stay attached until OnExit removes them.
            _scanEvents.Completed += HandleScanCompleted;
            _scanEvents.Canceled += HandleScanCanceled;

            // The scan state is read once, so the checks below test the same value.
            AvOnDemandScanState scanState = _statusInfo.ScanState;

            bool scanStateInProgressOrStarting = (scanState == AvOnDemandScanState.Scanning ||
                   scanState == AvOnDemandScanState.Scanning);

            // For example, with the scan state Scanning and the engine Initialized, the progress
            // page opens and receives the run dependencies; with an engine in any other state, the
            // workflow exits without showing a page.
            if (scanStateInProgressOrStarting && _statusInfo.EngineState == EngineState.Initialized)
            {
                Navigator.Navigate<IScanProgressViewModel>(dependencies);
            }
            else
            {
                Navigator.ExitWorkflow();
            }
            return Task.CompletedTask;
        }

        protected override void OnExit()
        {
            _logger.Trace(CultureInfo.InvariantCulture, $"", "");
            // The same methods attached in OnRunAsync must be removed here. Otherwise the event
            // source keeps a reference to this workflow, and its handlers keep running after exit.
            _scanEvents.Completed -= HandleScanCompleted;
            _scanEvents.Canceled -= HandleScanCanceled;

            // Base exit runs only after the handlers are detached.
            base.OnExit();
        }

        protected override async Task OnSubmitAsync<TData>(TData data)
        {
            _logger.Trace(CultureInfo.InvariantCulture, $"", "");
            // The base submit finishes before any scan control call or exit. Because of
            // ConfigureAwait(false), the code after it may run off the UI thread.
            await base.OnSubmitAsync(data).ConfigureAwait(false);

            // StartScan is not handled here, so it and any unknown action do nothing beyond the
            // base submit; a result page's submission ends the workflow.
            if (data is WorkflowData workflowData)
            {
                if (workflowData.Action == ScanWorkflowActions.StopScan)
                {
                    // Each control call passes AntivirusReason.UI and is awaited, so the submit
                    // completes only after the request returns.
                    await _scanControls.StopScanAsync(AntivirusReason.UI).ConfigureAwait(false);
                }
                else if (workflowData.Action == ScanWorkflowActions.ResumeScan)
                {
                    await _scanControls.ResumeScanAsync(AntivirusReason.UI).ConfigureAwait(false);
                }
                else if (workflowData.Action == ScanWorkflowActions.PauseScan)
                {
                    await _scanControls.PauseScanAsync(AntivirusReason.UI).ConfigureAwait(false);
                }
                // A result page submits without an action once the user is done with it.
                else if (workflowData.Sender is IScanResultNoThreatsViewModel or IScanResultThreatsViewModel)
                {
                    Navigator.ExitWorkflow();
                }
            }
        }
    }
}
