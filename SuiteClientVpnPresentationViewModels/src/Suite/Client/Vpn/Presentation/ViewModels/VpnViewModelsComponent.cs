/*
 * Registers the VPN presentation services with the composition container.
 * ConnectionStateObservable, UserIPInfoObservable and VpnSettingsAppenderService each get a single
 * shared instance, while SecureWirelessNetworksSettingsToggleViewModel gets a new instance per
 * resolution.
 */
using Foundation.Composition;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.Composition;

namespace Suite.Client.Vpn.Presentation.ViewModels
{
    [ExtensionModule("Suite.Client.Presentation")]
    public sealed class VpnViewModelsComponent : ViewModelsComponent
    {
        protected override void OnRegister(ICompositionRegistrar registrar)
        {
            registrar.RegisterSingleton<ConnectionStateObservable>();
            registrar.RegisterSingleton<UserIPInfoObservable>();

            registrar.AppendToSingletonCollection<IContainerScopeService, VpnSettingsAppenderService>();

            registrar.RegisterTransient<SecureWirelessNetworksSettingsToggleViewModel>();
        }
    }
}
