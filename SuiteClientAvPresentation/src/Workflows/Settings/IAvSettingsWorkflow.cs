using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;

namespace Suite.Client.Av.Presentation.Workflows.Settings
{
    /// <summary>
    /// The antivirus settings screen.
    /// </summary>
    public interface IAvSettingsWorkflow : IWorkflow
    {
    }
}
