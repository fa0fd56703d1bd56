using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;

namespace Suite.Client.Presentation.Workflows.Identity
{
    /// <summary>
    /// The workflow that shows the identity and identity activation pages in the main region; menu buttons start it through its factory.
    /// </summary>
    public interface IIdentityWorkflow : IWorkflow
    {
    }
}
