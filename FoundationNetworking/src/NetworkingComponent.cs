/*
 * Registers the networking implementations with the composition registrar, all as singletons, each
 * mapping an interface to its implementation. The registrations cover the interface catalog,
 * connectivity, the wireless service and its events, IP interface, routing and unicast address
 * notifications, internet checks, DNS and static routes. Each decorator is registered after the
 * service it wraps.
 */
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Networking.Internet;
using Foundation.Networking.Routing;
using Foundation.Networking.Wireless;
using Foundation.Networking.DomainName;
using Foundation.Networking.DomainName.Internal;
using Foundation.Networking;
using Environment = System.Environment;
using Foundation.Networking.IPInterface;

namespace Foundation.Networking
{
    public sealed class NetworkingComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            registrar.NotNull(nameof(registrar));

            // The catalog swallows enumeration failures, so anything resolving
            // INetworkInterfaceCatalog from here sees an empty list rather than an exception.
            registrar.RegisterSingleton<INetworkInterfaceCatalog, NetworkInterfaceCatalog>();
            registrar.RegisterSingleton<INetworkConnectivityProvider, NetworkConnectivityProvider>();

            // wlan service and configuration
            registrar.RegisterSingleton<IWlanService, WlanService>();
            registrar.RegisterSingleton<IWlanServiceConfiguration, DefaultWlanServiceConfiguration>();

            // NetworkSecurityService takes an IWlanService in its constructor, which the
            // WlanService registration above supplies.
            registrar.RegisterSingleton<INetworkSecurityService, NetworkSecurityService>();

            // wlan events
            registrar.RegisterSingleton<IAutoConfigurationEvents, AutoConfigurationEvents>();
            registrar.RegisterSingleton<IHostedNetworkEvents, HostedNetworkEvents>();
            registrar.RegisterSingleton<IMediaSpecificEvents, MediaSpecificEvents>();
            registrar.RegisterSingleton<IOneXEvents, OneXEvents>();
            registrar.RegisterSingleton<IDeviceServiceEvents, DeviceServiceEvents>();
            registrar.RegisterSingleton<IIhvEvents, IhvEvents>();
            registrar.RegisterSingleton<IWiFiDirectEvents, WiFiDirectEvents>();

            // ip interface events
            registrar.RegisterSingleton<IIPInterfaceNotificationSource, IPInterfaceNotificationSource>();
            registrar.RegisterSingleton<IIPInterfaceEvents, IPInterfaceEvents>();

            // routing table events
            registrar.RegisterSingleton<IRoutingTableNotificationSource, RoutingTableNotificationSource>();
            registrar.RegisterSingleton<IRoutingTableEvents, RoutingTableEvents>();

            // unicast ip address events
            registrar.RegisterSingleton<UnicastIPAddress.IUnicastIPAddressNotificationSource,
                UnicastIPAddress.UnicastIPAddressNotificationSource>();
            registrar.RegisterSingleton<UnicastIPAddress.IUnicastIPAddressEvents,
                UnicastIPAddress.UnicastIPAddressEvents>();

            // network [interface] events
            registrar.RegisterSingleton<INetworkEvents, NetworkEvents>();

            // primary network interface provider
            registrar.RegisterSingleton<IPrimaryNetworkInterfaceProvider, PrimaryNetworkInterfaceProvider>();

            // internet connection checking strategies
            registrar.RegisterSingleton<IInternetConnectionCheckingStrategy,
                NetworkAwarenessServiceInternetConnectionCheckingStrategy>();
            registrar
                .RegisterSingleton<IInternetAvailabilityChecker, DnsProbeInternetConnectionCheckingStrategy,
                    DnsProbeInternetConnectionCheckingStrategy>();

            // Version 6.1 is Windows 7 and Windows Server 2008 R2; there, and off Windows (where
            // there is no network awareness service), the internet check is wrapped in the
            // fallback decorator, so other versions use the awareness-service strategy directly.
            if ((Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 1)
                || Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                // Registered after the awareness-service strategy for the same interface, which it
                // decorates.
                registrar.RegisterSingletonDecorator<IInternetConnectionCheckingStrategy,
                    FallbackInternetConnectionCheckingStrategy>(false, true);
            }

            // packet parser
            registrar.RegisterSingleton<IDnsPacketParser, DnsPacketParser>();

            // dns cache service
            registrar.RegisterSingleton<IDnsCacheService, DnsCacheService>();

            // static router service
            registrar.RegisterSingleton<IStaticRouteService, StaticRouteService>();

            // static router service decorators
            registrar.RegisterSingletonDecorator<IStaticRouteService, PruneStaticRouteServiceDecorator>(false, true);

            registrar.RegisterSingleton<IPrimaryNetworkInformation, PrimaryNetworkInformation>();
        }
    }
}
