/*
 * Decides, once the home workflow becomes current, whether to offer the schedule-first-scan
 * prompt. The workflow-change handler detaches itself on first match and queues a check onto a
 * private exclusive task queue. After a short delay, the check reads the antivirus status,
 * protection state, scan schedule and the skip consent. It shows the prompt through the presenter
 * only when the scanner is idle and nothing already covers or declines a first scan. The skip
 * consent is then cleared, so it only suppresses that single check.
 */
namespace Suite.Client.Av.Presentation
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Foundation.Annotations;
    using Foundation.Common.Threading;
    using Foundation.Composition;
    using Foundation.Sdk.Composition;
    using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
    using Suite.Client.Consent;
    using Suite.Client.Presentation.Workflows;
    using Suite.Client.Presentation.Workflows.Dashboard;
    using Suite.Common.Av;
    using Suite.Common.Scheduling;

    internal sealed class ScheduleFirstScanPromptService : IContainerScopeService
    {
        private readonly IMachineProtectionState _protectionState;
        private readonly IScanScheduler _scanScheduler;
        private readonly IAntivirusStatusInfo _antivirusStatusInfo;
        private readonly IScheduleFirstScanPromptPresenter _scheduleFirstScanPresenter;
        private readonly IWorkflowManager _workflowManager;
        private readonly IUserConsentHistorian _userConsentHistorian;
        private readonly IHomeWorkflowFactory _homeWorkflowFactory;

        /// <summary>
        /// A single-consumer queue owned by this service, so queued prompt checks run one at a time
        /// rather than overlapping.
        /// </summary>
        private readonly ITaskQueue _exclusiveTaskQueue;
        private readonly ITaskQueueOwnershipToken _exclusiveTaskQueueOwnershipToken;

        public ScheduleFirstScanPromptService(
            IMachineProtectionState machineProtectionState,
            IScanScheduler scanScheduler,
            IAntivirusStatusInfo antivirusStatusInfo,
            IScheduleFirstScanPromptPresenter scheduleFirstScanPresenter,
            IWorkflowManager workflowManager,
            IUserConsentHistorian userConsentHistorian,
            IHomeWorkflowFactory homeWorkflowFactory)
        {
            Check.NotNull(machineProtectionState, nameof(machineProtectionState));
            Check.NotNull(scanScheduler, nameof(scanScheduler));
            Check.NotNull(antivirusStatusInfo, nameof(antivirusStatusInfo));
            Check.NotNull(scheduleFirstScanPresenter, nameof(scheduleFirstScanPresenter));
            Check.NotNull(workflowManager, nameof(workflowManager));
            Check.NotNull(userConsentHistorian, nameof(userConsentHistorian));
            Check.NotNull(homeWorkflowFactory, nameof(homeWorkflowFactory));

            this._protectionState = machineProtectionState;
            this._scanScheduler = scanScheduler;
            this._antivirusStatusInfo = antivirusStatusInfo;
            this._scheduleFirstScanPresenter = scheduleFirstScanPresenter;
            this._workflowManager = workflowManager;
            this._userConsentHistorian = userConsentHistorian;
            this._homeWorkflowFactory = homeWorkflowFactory;

            // The factory hands back the ownership token through the ref parameter; the token is
            // what Dispose releases to shut the queue down.
            this._exclusiveTaskQueue = TaskQueueFactory.CreateWithLogging(
                nameof(ScheduleFirstScanPromptService),
                ref this._exclusiveTaskQueueOwnershipToken);
        }

        public void Initialize()
        {
        }

        public void Dispose()
        {
            // Releasing the ownership token ends the queue, which is expected to cancel any
            // pending PromptToPresentAsync through its token.
            this._exclusiveTaskQueueOwnershipToken.Dispose();
        }

        private void HandleCurrentWorkflowsChanged(object sender, EventArgs e)
        {
            // Reacts only when some current workflow is an instance of the home workflow's type;
            // every other workflow change is ignored.
            if (this._workflowManager.CurrentWorkflows.Any(this.IsHomeWorkflow))
            {
                // Unsubscribes before enqueueing, so repeated workflow changes after the home
                // workflow appears queue no more than one check.
                this._workflowManager.CurrentWorkflowsChanged -= this.HandleCurrentWorkflowsChanged;
                this._exclusiveTaskQueue.WithOperationName(nameof(this.PromptToPresentAsync))
                                        .Enqueue(this.PromptToPresentAsync);
            }
        }

        private bool IsHomeWorkflow(IWorkflow e)
        {
            // Uses IsInstanceOfType, so workflows of types derived from the home workflow's type
            // also count as home.
            return this._homeWorkflowFactory.HomeWorkflow.Type.IsInstanceOfType(e);
        }

        private async Task PromptToPresentAsync(CancellationToken token)
        {
            // Waits three seconds before reading any state. A cancelled token makes Task.Delay
            // throw, so that run neither shows the prompt nor resets the skip consent.
            await Task.Delay(TimeSpan.FromSeconds(3), token)
                      .ConfigureAwait(false);

            // The prompt is only relevant when no on-demand scan is running and the engine has
            // finished initializing.
            var shouldPresent = this._antivirusStatusInfo.ScanState == global::Calvotor.Abstractions.OnDemandScan.AvOnDemandScanState.Inactive &&
                                this._antivirusStatusInfo.EngineState == global::Calvotor.Abstractions.Engine.EngineState.Initialized;

            var fullScanCompleted = this._protectionState.FullScanCompleted;
            // Only a non-recurrent full-scan schedule counts as an existing first-scan schedule;
            // recurrent full-scan entries do not block the prompt.
            var hasScheduleFirstScan = this._scanScheduler.GetSchedule(OnDemandScanType.Full).Any(e => !e.IsRecurrent());
            var skipped = this._userConsentHistorian.HasAcquired(UserConsentIdentities.SkipScheduleFirstScan);

            // Despite its name, canPresent is true when any blocker holds: for example, a
            // completed full scan alone suppresses the prompt even if the scanner is idle.
            var canPresent = fullScanCompleted || hasScheduleFirstScan || skipped;

            // if we should present and we're not in a state that prevents it, then show dialog
            if (shouldPresent && !canPresent)
            {
                // Even here the presenter checks the ScheduleFirstScan consent, so a user who has
                // already seen the prompt is not asked again.
                this._scheduleFirstScanPresenter.TryPresentAndAcquire();
            }

            // Runs after every completed check, whether or not the prompt was shown, so a recorded
            // skip only suppresses this one check.
            this._userConsentHistorian.Reset(UserConsentIdentities.SkipScheduleFirstScan);
        }
    }
}
