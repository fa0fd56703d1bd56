using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Vpn.Presentation.ViewModels
{
    /// <summary>
    /// The VPN contribution to the tray icon's state.
    /// </summary>
    public interface IVpnTrayStateViewModel : ITrayStateViewModel
    {
    }
}
