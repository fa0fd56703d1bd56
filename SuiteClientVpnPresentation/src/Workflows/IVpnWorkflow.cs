using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;

namespace Suite.Client.Vpn.Presentation.Workflows
{
    /// <summary>
    /// The VPN screens: connection details and the choice of location.
    /// </summary>
    public interface IVpnWorkflow : IWorkflow
    {
    }
}
