/*
 * Opens the antivirus workflow when a scan is started from the system menu. Initialize subscribes
 * to the scan-started event and Dispose unsubscribes, so events arrive only between those two
 * calls. Each matching event is marshalled to the UI thread, where a new transient antivirus
 * workflow is created and run.
 */
namespace Suite.Client.Av.Presentation
{
    using Foundation.Annotations;
    using Foundation.Composition;
    using Foundation.Composition.Lifetimes;
    using Foundation.Sdk.Composition;
    using Foundation.Sdk.Presentation.Threading;
    using Suite.Client.Av.Presentation.Workflows.Main;
    using Suite.Client.Presentation.Workflows;
    using Suite.Common.Av;

    internal class SystemMenuScanEventsHandler : IContainerScopeService
    {
        private readonly IScanEvents _scanEvents;
        private readonly IFactory<IAntivirusWorkflow> _antivirusWorkflowFactory;
        private readonly IWorkflowManager _workflowManager;
        private readonly IUIThreadScheduler _dispatcherScheduler;

        public SystemMenuScanEventsHandler(
            IScanEvents scanEvents,
            IFactory<IAntivirusWorkflow> antivirusWorkflowFactory,
            IWorkflowManager workflowManager,
            IUIThreadScheduler dispatcherScheduler)
        {
            this._scanEvents = Check.NotNull(scanEvents, nameof(scanEvents));
            this._antivirusWorkflowFactory = Check.NotNull(antivirusWorkflowFactory, nameof(antivirusWorkflowFactory));
            this._workflowManager = Check.NotNull(workflowManager, nameof(workflowManager));
            this._dispatcherScheduler = Check.NotNull(dispatcherScheduler, nameof(dispatcherScheduler));
        }

        public void Initialize()
        {
            this._scanEvents.Started += this.HandleScanStarted;
        }

        public void Dispose()
        {
            this._scanEvents.Started -= this.HandleScanStarted;
        }

        private void HandleScanStarted(object sender, ScanEventArgs e)
        {
            // Scans started for any reason other than the system menu are ignored, so scans
            // started elsewhere open no workflow.
            if (e.Reason != AntivirusReason.SystemMenu)
            {
                return;
            }

            // The scan event may be raised on a background thread, so workflow creation and start
            // are handed to the UI-thread scheduler.
            this._dispatcherScheduler.Invoke(this.Execute);
        }

        private void Execute()
        {
            // CreateTransient builds a new workflow instance for every system-menu scan instead of
            // reusing an earlier one.
            this._workflowManager.RunAsync(this._antivirusWorkflowFactory.CreateTransient());
        }
    }
}
