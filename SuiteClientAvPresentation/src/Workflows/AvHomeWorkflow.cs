/*
 * Specializes the generic HomeWorkflow for IAvDashboardWorkflow, passing the dashboard workflow
 * factory unchanged to the base constructor, with nothing added.
 */
using Foundation.Composition.Lifetimes;
using Suite.Client.Av.Presentation.Workflows.Home;
using Suite.Client.Presentation.Workflows.Dashboard;

namespace Suite.Client.Av.Presentation.Workflows
{
    internal class AvHomeWorkflow : HomeWorkflow<IAvDashboardWorkflow>
    {
        public AvHomeWorkflow(IFactory<IAvDashboardWorkflow> factory)
          : base(factory)
        {
        }
    }
}
