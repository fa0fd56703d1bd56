using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;

namespace Suite.Client.Av.Presentation.Workflows.Main
{
    /// <summary>
    /// The antivirus workflow: choosing and starting a scan, and following it until it ends.
    /// </summary>
    public interface IAntivirusWorkflow : IWorkflow
    {
    }
}
