/*
 * Offers the dashboard workflow as a home workflow. It only hands its factory of dashboard
 * workflows to HomeWorkflow, which then reports IDashboardWorkflow as its type.
 */
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;

namespace Suite.Client.Presentation.Workflows.Dashboard
{
    internal class DashboardHomeWorkflow : HomeWorkflow<IDashboardWorkflow>
    {
        public DashboardHomeWorkflow(IFactory<IDashboardWorkflow> factory) : base(factory)
        {
        }
    }
}
