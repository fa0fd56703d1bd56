using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Vpn.Presentation.ViewModels
{
    /// <summary>
    /// The tray button that disconnects the VPN.
    /// </summary>
    public interface IVpnDisconnectTrayButtonViewModel : ITrayButtonViewModel
    {
    }
}
