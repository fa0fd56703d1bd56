/*
 * Defines the dashboard entry of the menu as a workflow button. The constructor only forwards its
 * dependencies, two icon keys and the dashboard label to the shared base, and the class overrides
 * just its Order and Group.
 */
using Suite.Client.Presentation.Workflows.Dashboard;
using Suite.Client.Presentation.Workflows.Identity;
using Suite.Client.Presentation.ViewModels.Properties;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using Suite.Client.Consent;
using Suite.Client.Presentation.Workflows;

namespace Suite.Client.Presentation.ViewModels.Menu
{
    internal sealed class DashboardMenuButtonViewModel : MenuWorkflowButtonViewModel<IDashboardWorkflow>, IDashboardMenuButtonViewModel
    {
        public DashboardMenuButtonViewModel(
            IFactory<IDashboardWorkflow> workflowFactory,
            IWorkflowManager workflowManager,
            IRegionNavigationNotifications navigationNotifications,
            IUserConsentHistorian userConsentHistorian)
            : base(workflowFactory, workflowManager, navigationNotifications, userConsentHistorian, "MenuDashboardIcon", "MenuDashboardActiveIcon", Resources.Dashboard)
        {
        }

        /// <summary>
        /// int.MinValue is the lowest possible int, so no other button's Order can be below it.
        /// </summary>
        public override int Order => int.MinValue;
        public override string Group => Resources.Dashboard;
    }
}
