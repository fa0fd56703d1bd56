using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;

namespace Suite.Client.Presentation.Workflows.Dashboard
{
    /// <summary>
    /// The workflow that shows the dashboard (the paywall screen when it is the home) in the main region; menu buttons start it through its factory.
    /// </summary>
    public interface IDashboardWorkflow : IWorkflow
    {
    }
}
