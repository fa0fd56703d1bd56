using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Vpn.Commands;
using Foundation.Vpn.Diagnostics;
using Foundation.Vpn.Identity;
using Foundation.Vpn.Networking;
using Foundation.Vpn.Partner;

namespace Foundation.Vpn.Service
{
    /// <summary>
    /// Registers the VPN session and what goes with it; the protocols register themselves.
    /// </summary>
    public sealed class VpnServiceComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            // One VpnSessionManager instance answers all these interfaces, so session state,
            // events and commands share it.
            registrar.RegisterSingleton(
                new[]
                {
                    typeof(IVpnSessionManager), typeof(IVpnStateInfo), typeof(IVpnSessionEvents), typeof(IVpnConnectCommand),
                    typeof(IVpnDisconnectCommand), typeof(IVpnProtocols), typeof(INetworkStateAwareness),
                    typeof(INetworkAdapterInfoService), typeof(ITunnelConnectionInfo)
                },
                typeof(VpnSessionManager));
            registrar.RegisterSingleton<IVpnOptionsProvider, VpnOptionsProvider>();
            // Locations come from the partner backend, which needs a login on each request.
            registrar.RegisterSingleton<IVpnLocationProvider, PartnerVpnLocationProvider>();
            registrar.RegisterSingleton<IAuthorizationStringBuilderFactory, AuthorizationStringBuilderFactory>();
            // Registered only as ISocketFactoryRegistrar here, not as ISocketFactory.
            registrar.RegisterSingleton<ISocketFactoryRegistrar, SocketFactoryRegistrar>();
            // OwnAdapterNames starts empty, so until it is filled, this product's own tunnel
            // counts as another VPN.
            registrar.RegisterSingleton<IAnotherVpnDetectionService, AnotherVpnDetectionService>();
        }
    }
}
