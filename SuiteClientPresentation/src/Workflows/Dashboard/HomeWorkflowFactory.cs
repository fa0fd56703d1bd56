/*
 * Picks the workflow to use as home: a single registered home plugin wins, and otherwise the
 * built-in dashboard home workflow is used.
 */
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Composition.Extensibility;

using System.Linq;
using Suite.Client.Presentation.ViewModels;


namespace Suite.Client.Presentation.Workflows.Dashboard
{
    internal class HomeWorkflowFactory : IHomeWorkflowFactory
    {
        private readonly DashboardHomeWorkflow _dashboardHomeWorkflow;
        private readonly IPluginCatalog<IHomeWorkflow> _homeWorkflowPluginCatalog;

        public HomeWorkflowFactory(
            [NotNull] DashboardHomeWorkflow dashboardHomeWorkflow,
            [NotNull] IPluginCatalog<IHomeWorkflow> homeWorkflowPluginCatalog)
        {
            _dashboardHomeWorkflow = dashboardHomeWorkflow;
            _homeWorkflowPluginCatalog = homeWorkflowPluginCatalog;
        }

        public IHomeWorkflow HomeWorkflow
        {
            get
            {
                // The plugins are copied to a list, so the count and the item returned come from
                // one snapshot. For example, zero or two plugins both fall back to the dashboard.
                var plugins = _homeWorkflowPluginCatalog.Plugins.ToList();
                if (plugins.Count == 1)
                    return plugins.First();

                return _dashboardHomeWorkflow;
            }
        }
    }
}
