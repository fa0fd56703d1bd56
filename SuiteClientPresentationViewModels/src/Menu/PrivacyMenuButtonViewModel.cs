/*
 * Adds the privacy entry to the menu as a workflow button with Order 3, passing its workflow
 * factory, icon keys and localized title to the base class. Its IsAvailable flag mirrors
 * IsUltraVpnAvailable on the cohort-dependent features. The flag is set once in the constructor
 * and again whenever that property reports a change, until OnCleanup detaches the handler.
 */
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Client.Account;
using Suite.Client.Presentation.Workflows.Privacy;
using System.ComponentModel;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using Suite.Client.Consent;
using Suite.Client.Presentation.Workflows;
using Suite.Client.Presentation.ViewModels.Properties;

namespace Suite.Client.Presentation.ViewModels.Menu
{
    public class PrivacyMenuButtonViewModel : MenuWorkflowButtonViewModel<IPrivacyWorkflow>, IPrivacyMenuButtonViewModel
    {
        public PrivacyMenuButtonViewModel(
            IFactory<IPrivacyWorkflow> workflowFactory,
            IWorkflowManager workflowManager,
            IRegionNavigationNotifications navigationNotifications,
            IUserConsentHistorian userConsentHistorian,
            ICohortDependantFeatures cohortDependantFeatures)
            : base(workflowFactory, workflowManager, navigationNotifications, userConsentHistorian, "MenuPrivacyIcon", "MenuPrivacyActiveIcon", Resources.Privacy)
        {
            // The features object is cast to INotifyPropertyChanged on the next line, so an
            // instance that does not implement it makes the constructor throw
            // InvalidCastException.
            this.cohortDependantFeatures = Foundation.Annotations.Check.NotNull(cohortDependantFeatures, nameof(cohortDependantFeatures));
            // Availability follows the VPN feature from the start and on every change.
            ((INotifyPropertyChanged)this.cohortDependantFeatures).PropertyChanged += this.CohortManager_PropertyChanged;
            this.UpdateAvailability();
        }

        public override int Order => 3;

        private readonly ICohortDependantFeatures cohortDependantFeatures;

        private void CohortManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A notification whose PropertyName is null or empty does not match this name, so it
            // leaves availability as it was.
            if (e.PropertyName == nameof(cohortDependantFeatures.IsUltraVpnAvailable))
            {
                this.UpdateAvailability();
            }
        }

        protected override void OnCleanup()
        {
            ((INotifyPropertyChanged)this.cohortDependantFeatures).PropertyChanged -= this.CohortManager_PropertyChanged;

            // The handler is detached before base cleanup runs, so no late change can update this
            // button during teardown.
            base.OnCleanup();
        }

        private void UpdateAvailability()
        {
            this.IsAvailable = this.cohortDependantFeatures.IsUltraVpnAvailable;
        }
    }
}
