using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Vpn.Presentation.ViewModels
{
    /// <summary>
    /// The tray button that connects the VPN.
    /// </summary>
    public interface IVpnConnectTrayButtonViewModel : ITrayButtonViewModel
    {
    }
}
