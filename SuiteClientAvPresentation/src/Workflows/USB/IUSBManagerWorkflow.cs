using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;

namespace Suite.Client.Av.Presentation.Workflows.USB
{
    /// <summary>
    /// The USB manager: its features, whitelist and scan settings.
    /// </summary>
    public interface IUSBManagerWorkflow : IWorkflow
    {
    }
}
