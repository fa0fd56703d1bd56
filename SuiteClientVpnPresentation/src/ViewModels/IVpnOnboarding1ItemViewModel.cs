using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Vpn.Presentation.ViewModels
{
    /// <summary>
    /// The VPN onboarding tip.
    /// </summary>
    public interface IVpnOnboarding1ItemViewModel : IOnboardingItemViewModel
    {
    }
}
