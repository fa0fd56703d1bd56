using Av;
using Suite.Client.Av.Presentation.Workflows.Home;
using Suite.Client.Presentation.ViewModels.Menu;

namespace Suite.Client.Av.Presentation.ViewModels.Menu
{
    public class AvDashboardMenuButtonViewModel :
        MenuWorkflowButtonViewModel<IAvDashboardWorkflow>,
        IAvDashboardMenuButtonViewModel
    {
        /// <inheritdoc />
        public override int Order => 0;

        /// <summary>
        /// Places the button in the Home menu group.
        /// </summary>
        public override string Group => Resources.MenuGroup_Home;
    }
}
