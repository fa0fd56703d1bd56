/*
 * Runs the about screen in the Main region. Starting it navigates to the about view model and
 * passes on any explicit dependencies it was given. The returned task is already complete because
 * the navigation call is not awaited.
 */
using System.Threading.Tasks;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Presentation.Extensions;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Presentation.Workflows.About
{
    public class AboutWorkflow : Workflow, IAboutWorkflow
    {
        public AboutWorkflow(IRegionLeasing regionLeasing) : base(regionLeasing)
        {
        }

        public override Region Region => PresentationRegions.Main;

        protected override Task OnRunAsync(params ExplicitDependency[] dependencies)
        {
            Navigator.Navigate<IAboutViewModel>(dependencies);
            return Task.CompletedTask;
        }
    }
}
