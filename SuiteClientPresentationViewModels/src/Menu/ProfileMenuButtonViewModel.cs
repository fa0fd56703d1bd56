/*
 * Adds the profile entry to the menu as a workflow button with Order 5. It passes its workflow
 * factory, icon keys and localized title straight to the base class and adds no behaviour of its
 * own.
 */
using Suite.Client.Presentation.Workflows.Profile;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using Suite.Client.Consent;
using Suite.Client.Presentation.Workflows;
using Suite.Client.Presentation.ViewModels.Properties;

namespace Suite.Client.Presentation.ViewModels.Menu
{
    public class ProfileMenuButtonViewModel : MenuWorkflowButtonViewModel<IProfileWorkflow>, IProfileMenuButtonViewModel
    {
        public ProfileMenuButtonViewModel(
            IFactory<IProfileWorkflow> workflowFactory,
            IWorkflowManager workflowManager,
            IRegionNavigationNotifications navigationNotifications,
            IUserConsentHistorian userConsentHistorian)
            : base(workflowFactory, workflowManager, navigationNotifications, userConsentHistorian, "MenuProfileIcon", "MenuProfileActiveIcon", Resources.Profile)
        {
        }

        /// <summary>
        /// This fixed value is compared with other buttons' Order, both for menu sorting and for
        /// choosing a group owner.
        /// </summary>
        public override int Order => 5;
    }
}
