using System.ComponentModel;
using Suite.Client.Account;
using Suite.Client.Localization;
using Suite.Client.Presentation.Workflows.Identity;
using Suite.Client.Presentation.ViewModels.Properties;

namespace Suite.Client.Presentation.ViewModels.Menu
{
    /// <summary>
    /// Menu button for the identity workflow that is available only while the cohort features
    /// report identity as available.
    /// </summary>
    public class IdentityMenuButtonViewModel : MenuWorkflowButtonViewModel<IIdentityWorkflow>, IIdentityMenuButtonViewModel
    {
        public override int Order => 4;

        private void OnCohortFeaturesPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Other property changes on the features object are ignored; only the identity flag
            // updates IsAvailable.
            if (args.PropertyName == nameof(ICohortDependantFeatures.IsIdentityAvalable))
            {
                UpdateAvailability();
            }
        }
        protected override void OnCleanup()
        {
            // Unsubscribes so the features object no longer holds this view model through the
            // handler.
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
