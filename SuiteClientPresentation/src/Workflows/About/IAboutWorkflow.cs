using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;

namespace Suite.Client.Presentation.Workflows.About
{
    /// <summary>
    /// The workflow that shows the about page in the main region; menu buttons start it through its factory.
    /// </summary>
    public interface IAboutWorkflow : IWorkflow
    {
    }
}
