using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;

namespace Suite.Client.Av.Presentation.Workflows.RecoverFiles
{
    /// <summary>
    /// File recovery: the quarantine and the ignored threats.
    /// </summary>
    public interface IAvRecoverFilesWorkflow : IWorkflow
    {
    }
}
