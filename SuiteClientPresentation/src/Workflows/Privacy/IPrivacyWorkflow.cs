using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;

namespace Suite.Client.Presentation.Workflows.Privacy
{
    /// <summary>
    /// The workflow that shows the privacy page in the main region; menu buttons start it through its factory.
    /// </summary>
    public interface IPrivacyWorkflow : IWorkflow
    {
    }
}
