/*
 * Backs a ready-to-scan screen with three scan tabs, a switch for on-access scanning, whether
 * on-demand scans can run, and update progress. The starting tab comes from the workflow data
 * given at construction. Each later tab change is sent back as new workflow data through the
 * acceptor. The bindings in ProvideSubscriptions keep the exposed properties in step with the
 * antivirus services they read from.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Calvotor.Abstractions.Engine;
using Calvotor.Abstractions.OnAccessScan;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Collections;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Av.Presentation.Workflows.Main;
using Suite.Client.Av.Presentation.ViewModels.Tabs;
using Suite.Client.Localization;
using Suite.Client.Presentation.Workflows;
using Suite.Client.Presentation.ViewModels.Menu;
using Suite.Client.Av;

namespace Suite.Client.Av.Presentation.ViewModels
{
    internal sealed class ReadyToScanViewModel : ViewModel, IReadyToScanViewModel
    {
        public ReadyToScanViewModel(
            IAntivirusStatusInfo antivirusStatusInfo,
            IOnAccessScanManager onAccessScanManager,
            IOnAccessScanControls accessScanControls,
            IAntivirusUpdateInfo antivirusUpdateInfo,
            IQuickScanViewModel quickScanViewModel,
            IFullScanViewModel fullScanViewModel,
            IScheduleScanViewModel scheduleScanViewModel,
            WorkflowData workflowData,
            IWorkflowDataAcceptor workflowDataAcceptor)
        {
            Check.NotNull(antivirusStatusInfo, nameof(antivirusStatusInfo));
            Check.NotNull(onAccessScanManager, nameof(onAccessScanManager));
            Check.NotNull(accessScanControls, nameof(accessScanControls));
            Check.NotNull(antivirusUpdateInfo, nameof(antivirusUpdateInfo));
            Check.NotNull(quickScanViewModel, nameof(quickScanViewModel));
            Check.NotNull(fullScanViewModel, nameof(fullScanViewModel));
            Check.NotNull(scheduleScanViewModel, nameof(scheduleScanViewModel));
            Check.NotNull(workflowData, nameof(workflowData));

            _antivirusStatusInfo = antivirusStatusInfo;
            _onAccessScanManager = onAccessScanManager;
            _accessScanControls = accessScanControls;
            _antivirusUpdateInfo = antivirusUpdateInfo;
            _workflowData = workflowData;
            _workflowDataAcceptor = workflowDataAcceptor;

            // The order of this list fixes the tab indices: quick is 0, full is 1 and schedule is
            // 2. SelectedTabIndex and OpenSelectedTabAsync both depend on that order, so
            // reordering the list means updating both.
            _tabItems = new ObservableList<ITabItemViewModel>
            {
                quickScanViewModel,
                fullScanViewModel,
                scheduleScanViewModel
            };

            // This reads the computed private property and must follow the _workflowData
            // assignment. For example, an OpenFullScanTab action starts the screen on index 1.
            _selectedTabIndex = SelectedTabIndex;
        }

        public IAsyncPresentationCommand EnableCommand => _accessScanControls.EnableCommand;
        public IAsyncPresentationCommand DisableCommand => _accessScanControls.DisableCommand;
        public bool IsOnDemandScanAvailable => _antivirusStatusInfo.EngineState == EngineState.Initialized;
        public Percentage UpdateProgress => _antivirusUpdateInfo.UpdateProgress;

        /// <summary>
        /// The getter reads live state from the scan manager, so the setter stores nothing itself.
        /// It executes the enable or disable command, and the new state arrives through the
        /// ScanState binding.
        /// </summary>
        public bool IsEnabled
        {
            get => _onAccessScanManager.ScanState == AvOnAccessScanState.Enabled;
            set
            {
                RaisePropertySet(value);

                if (value)
                    EnableCommand.Execute(null);
                else
                    DisableCommand.Execute(null);
            }
        }

        public int SelectedTab
        {
            get => _selectedTabIndex;
            set
            {
                // The index is stored before the tab is submitted, so OpenSelectedTabAsync reads
                // the new value through SelectedTab.
                SetProperty(ref _selectedTabIndex, value);
                // The task is discarded rather than awaited, so the setter returns before
                // submission finishes.
                _ = OpenSelectedTabAsync();
            }
        }

        [Child]
        public IObservableReadOnlyCollection<ITabItemViewModel> TabItems => _tabItems;

        protected override IEnumerable<IDisposable> ProvideSubscriptions()
        {
            // Each Bind pairs a source value with the view model property derived from it, so
            // changes in the antivirus services reach the view.
            yield return Bind(() => _antivirusStatusInfo.EngineState, () => IsOnDemandScanAvailable);
            yield return Bind(() => _antivirusUpdateInfo.UpdateProgress, () => UpdateProgress);
            yield return Bind(() => _onAccessScanManager.ScanState, () => IsEnabled);
        }

        private int SelectedTabIndex
        {
            get
            {
                // Empty workflow data falls back to the quick scan tab.
                if (_workflowData == WorkflowData.Empty || _workflowData.Action == AntivirusWorkflowActions.OpenQuickScanTab)
                {
                    return 0;
                }

                // Any action other than the quick or full scan actions, including unrelated
                // actions, selects the schedule tab at index 2.
                return _workflowData.Action == AntivirusWorkflowActions.OpenFullScanTab ? 1 : 2;
            }
        }

        private async Task OpenSelectedTabAsync()
        {
            // This is the reverse of SelectedTabIndex: any index other than 0 or 1 maps to the
            // schedule tab.
            var workflowAction =
                SelectedTab == 0 ? AntivirusWorkflowActions.OpenQuickScanTab :
                SelectedTab == 1 ? AntivirusWorkflowActions.OpenFullScanTab :
                    AntivirusWorkflowActions.OpenScheduleScanTab;

            // The with expression copies the current workflow data and replaces only Action.
            var updatedData = WorkflowData.From(this) with { Action = workflowAction };

            // Nothing runs after the await, so resuming off the original context does not matter
            // here.
            await _workflowDataAcceptor.SubmitAsync(updatedData).ConfigureAwait(false);
        }

        private readonly IOnAccessScanControls _accessScanControls;
        private readonly IAntivirusUpdateInfo _antivirusUpdateInfo;
        private readonly IAntivirusStatusInfo _antivirusStatusInfo;
        private readonly IOnAccessScanManager _onAccessScanManager;

        private readonly Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows.IWorkflowDataAcceptor _workflowDataAcceptor;

        // Only used to determine initial tab on first load
        private readonly WorkflowData _workflowData;

        /// <summary>
        /// Starts from the workflow data and is then changed only through the SelectedTab setter.
        /// </summary>
        private int _selectedTabIndex;

        private readonly IObservableReadOnlyCollection<ITabItemViewModel> _tabItems;
    }
}
