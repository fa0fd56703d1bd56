using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;

namespace Suite.Client.Presentation.Workflows.Settings
{
    /// <summary>
    /// The workflow that shows the settings page in the main region; menu buttons start it through its factory.
    /// </summary>
    public interface ISettingsWorkflow : IWorkflow
    {
    }
}
