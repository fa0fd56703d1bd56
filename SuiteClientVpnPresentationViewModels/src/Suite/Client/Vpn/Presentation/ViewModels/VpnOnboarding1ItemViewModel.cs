/*
 * Supplies a fixed onboarding item: position 2 plus resource keys for its title, description and
 * image. It holds no state and takes no dependencies.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels;
using Suite.Client.Vpn.Presentation.Workflows;

namespace Suite.Client.Vpn.Presentation.ViewModels
{
    public class VpnOnboarding1ItemViewModel : ViewModel,
        IVpnOnboarding1ItemViewModel
    {
        public int Order => 2;

        public string TitleKey => VpnResources.ClientVpnOnboarding3Item1Title;

        public string DescriptionKey => VpnResources.ClientVpnOnboarding3Item1Description;

        public string ImageSourceKey => VpnResources.ClientVpnShortOnboardingIcon;
    }
}
