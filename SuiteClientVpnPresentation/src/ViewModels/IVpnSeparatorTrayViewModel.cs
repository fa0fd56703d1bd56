using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Vpn.Presentation.ViewModels
{
    /// <summary>
    /// The tray separator above the VPN buttons.
    /// </summary>
    public interface IVpnSeparatorTrayViewModel : ITrayButtonViewModel
    {
    }
}
