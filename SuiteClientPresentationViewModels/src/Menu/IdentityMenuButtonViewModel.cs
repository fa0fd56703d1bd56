/*
 * Builds the identity menu button, a workflow button whose availability follows a cohort feature
 * flag. The constructor stores the feature source, subscribes to its PropertyChanged event and
 * sets IsAvailable once. After that, the handler re-reads the flag only when that one property
 * changes. OnCleanup detaches the handler before the base cleanup runs.
 */
using System.ComponentModel;
using Suite.Client.Account;
using Suite.Client.Localization;
using Suite.Client.Presentation.Workflows.Identity;
using Suite.Client.Presentation.ViewModels.Properties;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using Suite.Client.Consent;
using Suite.Client.Presentation.Workflows;

namespace Suite.Client.Presentation.ViewModels.Menu
{
    public class IdentityMenuButtonViewModel : MenuWorkflowButtonViewModel<IIdentityWorkflow>, IIdentityMenuButtonViewModel
    {
        public IdentityMenuButtonViewModel(
            IFactory<IIdentityWorkflow> workflowFactory,
            IWorkflowManager workflowManager,
            IRegionNavigationNotifications navigationNotifications,
            IUserConsentHistorian userConsentHistorian,
            ICohortDependantFeatures cohortDependantFeatures)
            : base(workflowFactory, workflowManager, navigationNotifications, userConsentHistorian, "MenuIdentityIcon", "MenuIdentityActiveIcon", Resources.Identity)
        {
            _cohortDependantFeatures = Foundation.Annotations.Check.NotNull(cohortDependantFeatures, nameof(cohortDependantFeatures));
            // Availability follows the identity feature from the start and on every change.
            _cohortDependantFeatures.PropertyChanged += OnCohortFeaturesPropertyChanged;
            // The handler fires only on later changes, so this call is needed to make IsAvailable
            // match the flag before the first change arrives.
            UpdateAvailability();
        }

        public override int Order => 4;

        private void OnCohortFeaturesPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Any other property name, including a null name, is ignored.
            if (args.PropertyName == nameof(ICohortDependantFeatures.IsIdentityAvalable))
            {
                UpdateAvailability();
            }
        }
        protected override void OnCleanup()
        {
            // Detaching drops the feature source's reference to this button, so the button stops
            // reacting to flag changes after cleanup.
            _cohortDependantFeatures.PropertyChanged -= OnCohortFeaturesPropertyChanged;
            base.OnCleanup();
        }
        private void UpdateAvailability()
        {
            IsAvailable = _cohortDependantFeatures.IsIdentityAvalable;
        }
        private readonly ICohortDependantFeatures
            _cohortDependantFeatures;
    }
}
