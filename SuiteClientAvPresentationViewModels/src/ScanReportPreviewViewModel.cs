/*
 * Builds the text for a scan report preview from the last scan date and the current scan counts,
 * and offers a command that opens the performance workflow on its report tab. The three labels are
 * worked out anew on each read and never stored. ProvideSubscriptions ties each label to the
 * source value it reads, so the label follows that value when it changes. All dependencies come in
 * through the constructor, and the command is built there once.
 */
using Foundation.Annotations;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Client.Av.Presentation.Workflows.Performance;
using Suite.Client.Av.Presentation.ViewModels.Tabs;
using Suite.Client.Presentation.ViewModels;
using Suite.Client.Presentation.Workflows;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Suite.Client.Localization.Properties.Aura;

using Foundation.Sdk.Presentation.Composition;
namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <inheritdoc cref="IScanReportPreviewViewModel" />
    [NonComposable]
    public class ScanReportPreviewViewModel : ViewModel, IScanReportPreviewViewModel
    {
        /// <summary>
        /// The historian and current scan data feed the labels, while the workflow manager and
        /// performance workflow serve the report command. All are set once in the constructor.
        /// </summary>
        private readonly IScanHistorian _scanHistorian;
        private readonly ICurrentScanData _currentScanData;
        private readonly IWorkflowManager _workflowManager;
        private readonly IPerformanceWorkflow _performanceWorkflow;
        private readonly IPresentationCommand _openReportCommand;

        /// <summary>
        /// ctr
        /// </summary>
        public ScanReportPreviewViewModel(IScanHistorian scanHistorian, 
                                          IWorkflowManager workflowManager,
                                          IPerformanceWorkflow performanceWorkflow, 
                                          ICurrentScanData currentScanData)
        {
            // Each dependency is checked before any field is assigned.
            Check.NotNull(scanHistorian, nameof(scanHistorian));
            Check.NotNull(workflowManager, nameof(workflowManager));
            Check.NotNull(performanceWorkflow, nameof(performanceWorkflow));
            Check.NotNull(currentScanData, nameof(currentScanData));

            this._scanHistorian = scanHistorian;
            this._workflowManager = workflowManager;
            this._performanceWorkflow = performanceWorkflow;
            this._currentScanData = currentScanData;

            // The command is built once, so OpenReportCommand returns the same instance on every
            // read.
            this._openReportCommand = new AsyncCommand(OpenReportCommandExecute);
        }

        /// <inheritdoc />
        public string LastScanOnLabel
        {
            get
            {
                // DateTimeOffset.MinValue marks that no scan has been recorded, and in that case
                // the no-scan text is shown. Otherwise the date uses the "g" pattern (general
                // date, short time) of the current culture.
                return this._scanHistorian.LastScanDate != DateTimeOffset.MinValue ?
                       string.Format(
                           CultureInfo.CurrentCulture,
                           Resources.Security_ReportComponent_ScanCompletedOn_Label,
                           this._scanHistorian.LastScanDate.ToString("g", CultureInfo.CurrentCulture)) :
                       Resources.Security_ReportComponent_NoScanRun_Label;
            }
        }

        /// <inheritdoc />
        public string ScannedItemsCountLabel
        {
            get
            {
                // The count is formatted with the invariant culture, unlike the date in
                // LastScanOnLabel, which uses the current culture.
                return string.Format(
                    CultureInfo.InvariantCulture,
                    Resources.Security_ReportComponent_FilesScanned_Label,
                    this._currentScanData.FilesScannedCount);
            }
        }

        /// <inheritdoc />
        public string ProcessedItemsCountLabel
        {
            get
            {
                return string.Format(
                    CultureInfo.InvariantCulture,
                    Resources.Security_ReportComponent_ObjectsProcessed_Label,
                    this._currentScanData.ThreatsFound);
            }
        }

        /// <inheritdoc />
        public IPresentationCommand OpenReportCommand
        {
            get { return this._openReportCommand; }
        }

        /// <summary>
        /// This method builds workflow data that selects the Report tab, then awaits the workflow
        /// manager running the performance workflow with that data as an explicit dependency.
        /// </summary>
        async Task OpenReportCommandExecute()
        {
            var performanceWorkflowData = new PerformanceWorkflowData(PerformanceTab.Report);

            // ConfigureAwait(false) lets the continuation run off the calling context. Nothing
            // after the await touches view state.
            await this._workflowManager.RunAsync(this._performanceWorkflow, ExplicitDependency.From(performanceWorkflowData)).ConfigureAwait(false);
        }

        /// <inheritdoc/>
        protected override IEnumerable<IDisposable> ProvideSubscriptions()
        {
            // Each binding pairs a source value with the label that reads it. A label whose source
            // is not listed here would not follow changes to that source.
            yield return Bind(() => this._scanHistorian.LastScanDate, () => this.LastScanOnLabel);
            yield return Bind(() => this._currentScanData.FilesScannedCount, () => this.ScannedItemsCountLabel);
            yield return Bind(() => this._currentScanData.ThreatsFound, () => this.ProcessedItemsCountLabel);
        }
    }
}
