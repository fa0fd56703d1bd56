using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;

namespace Suite.Client.Presentation.Workflows.Profile
{
    /// <summary>
    /// The workflow that shows the profile page in the main region; menu buttons start it through its factory.
    /// </summary>
    public interface IProfileWorkflow : IWorkflow
    {
    }
}
