using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Sdk.Composition;
using Suite.Client.Vpn.Communication;
using Suite.Client.Vpn.Locations;
using Suite.Client.Vpn.Settings;
using Suite.Client.Vpn.Statistics;
using Suite.Client.Vpn.UserIP;

namespace Suite.Client.Vpn
{
    /// <summary>
    /// Registers the client's VPN services: locations, network security settings, session and
    /// traffic statistics, the user's public address, and the translation of the service's VPN
    /// faults. The connection itself is registered by <see cref="Connection.VpnConnectionComponent"/>.
    /// Found by the presentation module's scan for its part name.
    /// </summary>
    [ExtensionModule("Suite.Client.Presentation")]
    public sealed class VpnClientComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.RegisterSingleton<ILocationsProvider, LocationsProvider>();
            registrar.RegisterSingleton<INetworkSecuritySettings, NetworkSecuritySettings>();
            registrar.RegisterSingleton<IActiveSessionInfoProvider, ActiveSessionInfoProvider>();
            registrar.RegisterSingleton<ICompletedSessionsInfoProvider, CompletedSessionsInfoProvider>();
            registrar.RegisterSingleton<IVpnTrafficInfoProvider, VpnTrafficInfoProvider>();
            registrar.RegisterSingleton<IUserIPInformationService, UserIPInformationService>();

            registrar.AddComponent<VpnClientCommunicationComponent>();
        }
    }
}
