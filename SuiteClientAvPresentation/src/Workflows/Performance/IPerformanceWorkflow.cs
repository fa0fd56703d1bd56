using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;

namespace Suite.Client.Av.Presentation.Workflows.Performance
{
    /// <summary>
    /// The performance screen with its cleaner, scan report and scan history tabs.
    /// </summary>
    public interface IPerformanceWorkflow : IWorkflow
    {
    }
}
