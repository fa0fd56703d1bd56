using Suite.Client.Presentation.Workflows.Dashboard;
using Suite.Client.Presentation.Workflows.Identity;
using Suite.Client.Presentation.ViewModels.Properties;

namespace Suite.Client.Presentation.ViewModels.Menu
{
    internal sealed class DashboardMenuButtonViewModel : MenuWorkflowButtonViewModel<IDashboardWorkflow>, IDashboardMenuButtonViewModel
    {
        /// <summary>
        /// int.MinValue puts the dashboard button before every other menu button when sorted by
        /// Order.
        /// </summary>
        public override int Order => int.MinValue;
        public override string Group => Resources.Dashboard;
    }
}
