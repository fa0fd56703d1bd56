/*
 * Defines the dashboard entry of the menu by passing its dependencies, two icon resource keys and
 * the label "Dashboard" to the generic menu workflow button base, which handles starting the
 * dashboard workflow; this class only fixes the button's sort position and group.
 */
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using Suite.Client.Consent;
using Suite.Client.Presentation.Workflows;
using Suite.Client.Av.Presentation.Properties;
using Suite.Client.Av.Presentation.Workflows.Home;
using Suite.Client.Presentation.ViewModels.Menu;

namespace Suite.Client.Av.Presentation.ViewModels.Menu
{
    public class AvDashboardMenuButtonViewModel :
        MenuWorkflowButtonViewModel<IAvDashboardWorkflow>,
        IAvDashboardMenuButtonViewModel
    {
        public AvDashboardMenuButtonViewModel(IFactory<IAvDashboardWorkflow> workflowFactory, IWorkflowManager workflowManager, IRegionNavigationNotifications navigationNotifications, IUserConsentHistorian userConsentHistorian)
            : base(workflowFactory, workflowManager, navigationNotifications, userConsentHistorian, "Menu_Dashboard_Icon", "Menu_Dashboard_ActiveIcon", "Dashboard")
        {
        }

        /// <inheritdoc />
        public override int Order => 0;

        /// <summary>
        /// The group name is read from localized resources on every access, so it follows the
        /// resource culture rather than being fixed when the button is built.
        /// </summary>
        public override string Group => Resources.MenuGroup_Home;
    }
}
