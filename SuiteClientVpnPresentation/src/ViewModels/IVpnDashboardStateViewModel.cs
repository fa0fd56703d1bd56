using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Vpn.Presentation.ViewModels
{
    /// <summary>
    /// The VPN contribution to the dashboard's protection state.
    /// </summary>
    public interface IVpnDashboardStateViewModel : IDashboardStateViewModel
    {
    }
}
