using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;

namespace Suite.Client.Av.Presentation.Workflows.Scan
{
    /// <summary>
    /// A running scan: its progress, and its result once it ends.
    /// </summary>
    public interface IScanWorkflow : IWorkflow
    {
    }
}
