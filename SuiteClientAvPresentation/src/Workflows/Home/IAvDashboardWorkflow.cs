using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;

namespace Suite.Client.Av.Presentation.Workflows.Home
{
    /// <summary>
    /// The antivirus dashboard shown as the home screen, with its paywall and expiration screens.
    /// </summary>
    public interface IAvDashboardWorkflow : IWorkflow
    {
    }
}
