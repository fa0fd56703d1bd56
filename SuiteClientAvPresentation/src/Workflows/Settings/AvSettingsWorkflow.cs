using System.Threading.Tasks;

using Suite.Client.Account;
using Suite.Client.Av.Presentation.ViewModels;
using Suite.Client.Presentation.Workflows;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Presentation;

namespace Suite.Client.Av.Presentation.Workflows.Settings
{
    /// <summary>
    /// Represents the settings workflow.
    /// </summary>
    public class AvSettingsWorkflow : PremiumWorkflow, IAvSettingsWorkflow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AvSettingsWorkflow"/> class.
        /// </summary>
        /// <param name="regionLeasing">Region leasing instance</param>
        /// <param name="authStateService">Authentication state instance</param>
        public AvSettingsWorkflow(IRegionLeasing regionLeasing, IAuthStateService authStateService)
            : base(regionLeasing, authStateService)
        {
        }

        /// <inheritdoc />
        public override Region Region => PresentationRegions.Main;

        /// <inheritdoc />
        protected override Task OnRunAsync(params Foundation.Composition.Lifetimes.ExplicitDependency[] dependencies)
        {
            // Unlike the USB manager workflow, the dependencies given to the run are forwarded to
            // the settings view model.
            Navigator.Navigate<IAvSettingsViewModel>(dependencies);
            return Task.CompletedTask;
        }
    }
}
