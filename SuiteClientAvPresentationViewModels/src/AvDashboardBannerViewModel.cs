/*
 * Presents a running on-demand scan as a dashboard banner: files scanned so far, a message built
 * from the scan reason and pause state, and commands to resume the scan or open the antivirus
 * workflow. No display value is stored. Each property reads the injected scan data or status
 * object when it is asked. ProvideSubscriptions pairs each source value with the properties
 * derived from it.
 */
using System;
using System.Collections.Generic;
using Calvotor.Abstractions.OnDemandScan;
using Foundation.Annotations;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Av;
using Suite.Client.Av.Presentation;
using Suite.Client.Av.Presentation.Workflows.Main;
using Suite.Client.Presentation.ViewModels;
using Suite.Client.Presentation.Workflows;
using Suite.Common.Av;

namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <summary>
    /// Implements the Antivirus banner in the dashboard.
    /// </summary>
    internal sealed class AvDashboardBannerViewModel : ViewModel, IAvDashboardBannerViewModel
    {
        private readonly ICurrentScanData _currentScanData;
        private readonly IAntivirusStatusInfo _antivirusStatusInfo;

        private readonly IPresentationCommand _resumeCommand;
        private readonly IPresentationCommand _openDetailsCommand;

        public AvDashboardBannerViewModel(IScanControls scanControls,
                                          ICurrentScanData currentScanData,
                                          IWorkflowManager workflowManager,
                                          IFactory<IAntivirusWorkflow> antivirusWorkflowFactory,
                                          IAntivirusStatusInfo antivirusStatusInfo)
        {
            Check.NotNull(scanControls, nameof(scanControls));
            Check.NotNull(currentScanData, nameof(currentScanData));
            Check.NotNull(workflowManager, nameof(workflowManager));
            Check.NotNull(antivirusWorkflowFactory, nameof(antivirusWorkflowFactory));
            Check.NotNull(antivirusStatusInfo, nameof(antivirusStatusInfo));

            _currentScanData = currentScanData;
            _antivirusStatusInfo = antivirusStatusInfo;

            // The factory is called inside the lambda, so each run of the command asks for a fresh
            // transient workflow rather than reusing one made at construction.
            _openDetailsCommand = new AsyncCommand(async () => await workflowManager.RunAsync(antivirusWorkflowFactory.CreateTransient(), WorkflowRunOptions.None));
            // The resume request carries AntivirusReason.UI as its reason.
            _resumeCommand = new AsyncCommand(async () => await scanControls.ResumeScanAsync(AntivirusReason.UI));
        }

        public IPresentationCommand OpenDetailsCommand { get { return _openDetailsCommand; } }

        public IPresentationCommand ResumeCommand { get { return _resumeCommand; } }

        public long FilesScanned { get { return _currentScanData.FilesScannedCount; } }

        /// <summary>
        /// Message depends on both the scan reason and IsPaused, so it needs refreshing when either
        /// Reason or ScanState changes.
        /// </summary>
        public string Message { get { return ScanStatusMessageHelper.GetBannerMessage(_currentScanData.Reason, IsPaused); } }

        /// <summary>
        /// Only the Paused state yields true; every other scan state, including idle or running,
        /// yields false.
        /// </summary>
        public bool IsPaused { get { return _antivirusStatusInfo.ScanState == AvOnDemandScanState.Paused; } }

        public int Priority { get { return 1; } }

        /// <summary>
        /// ScanState appears in two subscriptions because both IsPaused and Message are derived
        /// from it.
        /// </summary>
        protected override IEnumerable<IDisposable> ProvideSubscriptions()
        {
            yield return Bind(() => _currentScanData.FilesScannedCount, () => FilesScanned);
            yield return Bind(() => _antivirusStatusInfo.ScanState, () => IsPaused);
            yield return Bind(() => _antivirusStatusInfo.ScanState, () => Message);
            yield return Bind(() => _currentScanData.Reason, () => Message);
        }
    }
}
