using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calvotor.Abstractions.OnDemandScan;
using Foundation.Annotations;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using Suite.Client.Account;
using Suite.Client.Av.Presentation.ViewModels;
using Suite.Client.Av.Presentation.Workflows.Scan;
using Suite.Client.Presentation;
using Suite.Client.Presentation.Workflows;
using Suite.Common.Av;

namespace Suite.Client.Av.Presentation.Workflows.Main
{
    /// <summary>
    /// The antivirus screen: the quick, full and scheduled scan tabs, and the running scan once one
    /// is started. A start request from a tab asks the service to scan the chosen type's locations
    /// and then hosts the scan until it ends, when the tabs come back.
    /// </summary>
    internal sealed class AntivirusWorkflow : PremiumWorkflow, IAntivirusWorkflow
    {
        private readonly IScanControls _scanControls;
        private readonly IScanSettings _scanSettings;
        private readonly IAntivirusStatusInfo _statusInfo;
        private readonly IUIThreadScheduler _threadScheduler;

        public AntivirusWorkflow(
            IRegionLeasing regionLeasing,
            IAuthStateService authStateService,
            IScanControls scanControls,
            IScanSettings scanSettings,
            IAntivirusStatusInfo statusInfo,
            IUIThreadScheduler threadScheduler)
            : base(regionLeasing, authStateService)
        {
            Check.NotNull(scanControls, nameof(scanControls));
            Check.NotNull(scanSettings, nameof(scanSettings));
            Check.NotNull(statusInfo, nameof(statusInfo));
            Check.NotNull(threadScheduler, nameof(threadScheduler));

            _scanControls = scanControls;
            _scanSettings = scanSettings;
            _statusInfo = statusInfo;
            _threadScheduler = threadScheduler;
        }

        public override Region Region => PresentationRegions.Main;

        protected override Task OnRunAsync(params ExplicitDependency[] dependencies)
        {
            // The caller's data picks the tab; a scan already running is shown instead.
            var data = dependencies.Select(dependency => dependency.Value).OfType<WorkflowData>().FirstOrDefault() ?? WorkflowData.Empty;

            if (_statusInfo.ScanState is AvOnDemandScanState.Scanning or AvOnDemandScanState.Paused)
            {
                Navigator.Navigate<IScanHostViewModel>(ExplicitDependency.From(data));
            }
            else
            {
                Navigator.Navigate<IReadyToScanViewModel>(ExplicitDependency.From(data));
            }

            return Task.CompletedTask;
        }

        protected override async Task OnSubmitAsync<TData>(TData data)
        {
            await base.OnSubmitAsync(data).ConfigureAwait(false);

            if (data is not WorkflowData workflowData)
            {
                return;
            }

            if (workflowData.Action == ScanWorkflowActions.StartScan)
            {
                await _scanControls.StartScanAsync(_scanSettings.ScanType, GetScanLocations(_scanSettings.ScanType), AntivirusReason.UI).ConfigureAwait(false);
                _threadScheduler.Invoke(() => Navigator.Navigate<IScanHostViewModel>(ExplicitDependency.From(workflowData)));
            }
            else if (workflowData.Sender is IScanHostViewModel)
            {
                // The scan workflow has ended: back to the tabs, on the tab last chosen.
                _threadScheduler.Invoke(() => Navigator.Navigate<IReadyToScanViewModel>(ExplicitDependency.From(WorkflowData.Empty)));
            }
        }

        /// <summary>
        /// A quick scan takes the service's own locations, so it sends none.
        /// </summary>
        private IReadOnlyCollection<string> GetScanLocations(OnDemandScanType scanType)
        {
            switch (scanType)
            {
                case OnDemandScanType.Full:
                    return _scanSettings.FullScanLocations.ToList();
                case OnDemandScanType.Custom:
                    return _scanSettings.CustomScanLocations.ToList();
                case OnDemandScanType.Schedule:
                    return _scanSettings.ScheduleScanLocations.ToList();
                default:
                    return Array.Empty<string>();
            }
        }
    }
}
