/*
 * Builds the performance page's tab list from the scan report, total cleaner and scan history view
 * models, and picks the opening tab from the workflow data. A cohort feature flag, read once in
 * the constructor, decides whether the total cleaner tab is included. The chosen index is kept in
 * SelectedTab.
 */
using Foundation.Annotations;
using Foundation.Common.Collections;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Account;
using Suite.Client.Av.Presentation.ViewModels.Tabs;
using Suite.Client.Av.Presentation.Workflows.Performance;
using Suite.Client.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels.Menu;

namespace Suite.Client.Av.Presentation.ViewModels;

internal sealed class PerformanceViewModel : ViewModel, IPerformanceViewModel, INavigationPageViewModel
{
    private readonly ICohortDependantFeatures _cohortDependantFeatures;
    private int _selectedTab;

    [Child]
    public IObservableReadOnlyCollection<ITabItemViewModel> TabItems { get; }

    public PerformanceViewModel(
        IScanReportViewModel scanReportViewModel,
        ITotalCleanerViewModel totalCleanerViewModel,
        IScanHistoryViewModel scanHistoryViewModel,
        ICohortDependantFeatures cohortDependantFeatures,
        PerformanceWorkflowData workflowData)
    {
        Check.NotNull(scanReportViewModel, nameof(scanReportViewModel));
        Check.NotNull(totalCleanerViewModel, nameof(totalCleanerViewModel));
        Check.NotNull(scanHistoryViewModel, nameof(scanHistoryViewModel));
        Check.NotNull(workflowData, nameof(workflowData));
        Check.NotNull(cohortDependantFeatures, nameof(cohortDependantFeatures));
        _cohortDependantFeatures = cohortDependantFeatures;

        // Tab order fixes the indices: with the cleaner available it sits at index 0, the scan
        // report at 1 and the scan history at 2.
        if (cohortDependantFeatures.IsTotalCleanerAvailable)
        {
            TabItems = new ObservableList<ITabItemViewModel>
            {
                totalCleanerViewModel,
                scanReportViewModel,
                scanHistoryViewModel
            };

            SelectedTab = (int)workflowData.Screen;
        }
        else
        {
            // When unavailable, the cleaner view model is never placed in TabItems, so it is
            // cleaned up here.
            totalCleanerViewModel.Cleanup();

            TabItems = new ObservableList<ITabItemViewModel>
            {
                scanReportViewModel,
                scanHistoryViewModel
            };
            // Dropping the first tab shifts every index down by one. For example, a Screen value
            // that casts to 1 (the scan report with the cleaner shown) becomes index 0 here.
            SelectedTab = (int)workflowData.Screen - 1;
        }
    }

    public int SelectedTab
    {
        get => _selectedTab;
        set => SetProperty(ref _selectedTab, value);
    }
}
