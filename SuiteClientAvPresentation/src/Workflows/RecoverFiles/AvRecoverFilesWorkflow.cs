/*
 * Picks the main-region screen from the antivirus scan state. While the engine is initialized and
 * a scan is running or paused, it shows the scan host. Otherwise it opens quarantine or ignored
 * threats, depending on which view sent the data. Every routing request is posted to a single task
 * queue built in the constructor: the initial run, submitted WorkflowData, and delayed re-checks
 * after scan or engine state changes. GoTo performs the actual decision and navigation on the UI
 * thread. Running subscribes to status changes, and OnExit removes that handler and releases the
 * queue's owner token.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Calvotor.Abstractions.Engine;
using Calvotor.Abstractions.OnDemandScan;
using Foundation.Annotations;
using Foundation.Common.Threading;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using Microsoft.Extensions.Logging;
using Suite.Client.Av.Presentation.ViewModels;
using Suite.Client.Account;
using Suite.Client.Presentation.Workflows;
using static Foundation.Common.Threading.TaskQueueCancelPreviousExtensions;
/* Namespace: Suite.Client.Av.Presentation.Workflows.RecoverFiles */
namespace Suite.Client.Av.Presentation.Workflows.RecoverFiles
{
    public class AvRecoverFilesWorkflow : PremiumWorkflow,IAvRecoverFilesWorkflow
   
    {
        private readonly ILogger<AvRecoverFilesWorkflow> logger;
        private readonly IAntivirusStatusInfo statusInfo;
        private readonly ITaskQueue taskQueue;
        /// <summary>
        /// This is the ownership token returned by the factory as an out value. It is released only
        /// in OnExit.
        /// </summary>
        private readonly ITaskQueueOwnershipToken taskQueueOwner;
        private readonly IUIThreadScheduler mainThreadScheduler;

        public AvRecoverFilesWorkflow(IRegionLeasing regionLeasing, IAuthStateService authStateService, IAntivirusStatusInfo statusInfo, IUIThreadScheduler mainThreadScheduler, ILogger<AvRecoverFilesWorkflow> logger)
           : base(regionLeasing, authStateService)
        {
            Check.NotNull(logger, TARFVMVVWWFXHDYVGDT.HY2EHcDEwhKZHGNNLa(388109460));
            Check.NotNull(statusInfo, TARFVMVVWWFXHDYVGDT.HY2EHcDEwhKZHGNNLa(388231985));
            Check.NotNull(mainThreadScheduler, TARFVMVVWWFXHDYVGDT.HY2EHcDEwhKZHGNNLa(388223286));

            this.logger = logger;
            this.statusInfo = statusInfo;
            this.mainThreadScheduler = mainThreadScheduler;

            taskQueue = TaskQueueFactory.CreateWithLogging(TARFVMVVWWFXHDYVGDT.HY2EHcDEwhKZHGNNLa(388208290), out taskQueueOwner).CreateCancelPrevious();
        }

        public override Region Region
        {
            get
            {
                return Suite.Client.Presentation.PresentationRegions.Main;
            }
        }

        protected override async Task OnRunAsync(params ExplicitDependency[] dependencies)
        {
            logger.LogTrace(TARFVMVVWWFXHDYVGDT.HY2EHcDEwhKZHGNNLa(388203789));
            // This subscription is paired with the removal in OnExit. Without that removal, status
            // changes would keep queueing navigation after the workflow has exited.
            statusInfo.PropertyChanged += HandleStatusInfoPropertyChanged;
            // Passing Empty means the first screen is decided by the current scan state, not by
            // any caller.
            await taskQueue.WithOperationName(TARFVMVVWWFXHDYVGDT.HY2EHcDEwhKZHGNNLa(388242788)).EnqueueSafe(_ => GoTo(WorkflowData.Empty)).ConfigureAwait(false);
        }
        protected override void OnExit()
        {
            logger.LogTrace(TARFVMVVWWFXHDYVGDT.HY2EHcDEwhKZHGNNLa(388237286));
            statusInfo.PropertyChanged -= HandleStatusInfoPropertyChanged;
            taskQueueOwner.Dispose();
            base.OnExit();
        }

        protected override async Task OnSubmitAsync<TData>(TData data)
        {
            logger.LogTrace(TARFVMVVWWFXHDYVGDT.HY2EHcDEwhKZHGNNLa(388203789));
            // The base submission runs first. Only WorkflowData payloads cause a re-route, and
            // other types stop after the base call.
            await base.OnSubmitAsync(data).ConfigureAwait(false);

            var workflowData = data as WorkflowData;
            if (workflowData != null)
            {
                await taskQueue.WithOperationName(TARFVMVVWWFXHDYVGDT.HY2EHcDEwhKZHGNNLa(388211307)).EnqueueSafe(_ => GoTo(workflowData)).ConfigureAwait(false);
            }
        }

        private bool IsTreateExist()
        {
            // For example, Initialized with Paused gives true, while Scanning under any other
            // engine state gives false.
            var isScanning = statusInfo.EngineState == EngineState.Initialized
                && statusInfo.ScanState is AvOnDemandScanState.Scanning or AvOnDemandScanState.Paused;
            return isScanning;
        }

        private void GoTo(WorkflowData data)
        {
            // Both the state check and the Navigator calls run inside the scheduler's Invoke, so
            // routing happens on the UI thread even when it is triggered from queue work.
            mainThreadScheduler.Invoke(() =>
            {

                if (IsTreateExist())
                {
                    // The stack is reset before the scan host is shown, so it is not pushed on top
                    // of earlier screens.
                    ResetNavigationStack();
                    Navigator.Navigate<IScanHostViewModel>(ExplicitDependency.From(data));
                }
                else
                {
                    // A null data gives a null Sender and reaches the default case. Data sent from
                    // the ignored-threats view goes back to quarantine, data from the ignored card
                    // opens the ignored-threats list, and anything else opens quarantine.
                    switch (data?.Sender)
                    {
                        case IIgnoredThreatsViewModel _:
                            Navigator.Navigate<IQuarantineViewModel>();
                            break;
                        case IIgnoredCardViewModel _:
                            Navigator.Navigate<IIgnoredThreatsViewModel>();
                            break;
                        default:
                            Navigator.Navigate<IQuarantineViewModel>();
                            break;
                    }
                }
            });
        }

        private void HandleStatusInfoPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Only ScanState and EngineState changes queue a re-check, and other property
                // names are ignored. The returned task is not awaited, so the event handler
                // returns at once.
                case nameof(statusInfo.ScanState):
                case nameof(statusInfo.EngineState):
                    taskQueue.WithOperationName(TARFVMVVWWFXHDYVGDT.HY2EHcDEwhKZHGNNLa(388222282)).EnqueueSafe(OnStatusInfoChanged).ConfigureAwait(false);
                    break;
            }
        }

       
        private async Task OnStatusInfoChanged(CancellationToken token)
        {
            // The re-check waits 300 ms first. If the token is cancelled during the wait,
            // Task.Delay throws and GoTo is skipped.
            await Task.Delay(300, token).ConfigureAwait(false);
            // Empty is used so the screen follows the current scan state rather than the sender of
            // an earlier submission.
            GoTo(WorkflowData.Empty);
        }
    }
}
