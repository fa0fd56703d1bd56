using Suite.Client.Presentation.ViewModels.Menu;

namespace Suite.Client.Vpn.Presentation.ViewModels
{
    /// <summary>
    /// The main menu button that opens the VPN screens.
    /// </summary>
    public interface IVpnMenuButtonViewModel : IMenuButtonViewModel
    {
    }
}
