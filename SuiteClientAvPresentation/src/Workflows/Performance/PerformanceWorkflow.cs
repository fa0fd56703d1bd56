/*
 * Opens the performance screen in the main region. If the first dependency carries a
 * PerformanceWorkflowData, that data is passed through unchanged. Otherwise a default tab is
 * chosen from a cohort feature flag. PerformanceWorkflowData holds only the chosen tab, so Clone
 * reproduces it completely.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Account;
using Suite.Client.Av.Presentation.ViewModels;
using Suite.Client.Av.Presentation.ViewModels.Tabs;
using Suite.Client.Presentation.Workflows;

namespace Suite.Client.Av.Presentation.Workflows.Performance
{
    internal sealed class PerformanceWorkflow : PremiumWorkflow,IPerformanceWorkflow
    {
        private readonly ICohortDependantFeatures cohortDependantFeatures;

        public PerformanceWorkflow(IRegionLeasing regionLeasing, IAuthStateService authStateService, ICohortDependantFeatures cohortDependantFeatures)
            : base(regionLeasing, authStateService)
        {
            Check.NotNull(cohortDependantFeatures, TARFVMVVWWFXHDYVGDT.HY2EHcDEwhKZHGNNLa(388196290));
            this.cohortDependantFeatures = cohortDependantFeatures;
        }

        public override Region Region
        {
            get
            {
                return Suite.Client.Presentation.PresentationRegions.Main;
            }
        }
        protected override Task OnRunAsync(params ExplicitDependency[] dependencies)
        {
            // Only the first dependency is inspected and any others are ignored. An empty array,
            // or a first value of another type, falls to the default branch.
            if (dependencies.Length > 0
                && dependencies[0].Value is PerformanceWorkflowData data)
            {
                Navigator.Navigate<IPerformanceViewModel>(ExplicitDependency.From(data));
            }
            else
            {
                // For example, when IsTotalCleanerAvailable is true the screen opens on
                // ScanReport, and when it is false it opens on AutoCleaner.
                var tab = cohortDependantFeatures.IsTotalCleanerAvailable
                 ? PerformanceTab.ScanReport
                 : PerformanceTab.AutoCleaner;

                // The using declaration disposes defaultData when the method returns, after
                // Navigate has been called. Dispose has an empty body, so Screen is unaffected.
                using var defaultData = new PerformanceWorkflowData(tab);

                Navigator.Navigate<IPerformanceViewModel>(ExplicitDependency.From(defaultData));
            }

            return Task.CompletedTask;
        }
    }

    public sealed class PerformanceWorkflowData : IWorkflowOwnedData
    {
        /// <summary>
        /// A caller that omits the argument gets ScanReport.
        /// </summary>
        public PerformanceWorkflowData(PerformanceTab screen = PerformanceTab.ScanReport)
        {
            Screen = screen;
        }

        public PerformanceTab Screen { get; }

        /// <summary>
        /// Screen is the only state, so the copy matches the original in every value.
        /// </summary>
        public object Clone()
        {
            return new PerformanceWorkflowData(Screen);
        }

        public void Dispose()
        {

        }
    }
}
