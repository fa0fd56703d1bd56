/*
 * Adds and removes single-address routes that send chosen destinations through the VPN tunnel
 * adapter. RouteService asks the nested VpnGatewayIPAddressCache for the tunnel gateway, interface
 * metric and interface index, then calls the static route service. It records successfully added
 * destinations in a concurrent set, so a repeated AddRoute returns false without touching the
 * routing table. The cache is filled only when the network adapter info service raises
 * InfoChanged, and only for IPv4; before that, and for IPv6 destinations, no route is found.
 * Dispose unsubscribes the cache from that event.
 */
using Foundation.Annotations;
using Foundation.Common.Networking;
using Foundation.Networking.Routing;
using Foundation.Vpn.Firewall.Collections;
using Foundation.Vpn.Networking;
using NLog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

// ReSharper disable InconsistentlySynchronizedField

namespace Foundation.Vpn.Firewall.RouteDomains
{
    internal sealed class RouteService : IRouteService, IDisposable
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly IStaticRouteService _staticRouteService;
        private readonly VpnGatewayIPAddressCache _vpnGatewayIPAddressCache;

        /// <summary>
        /// Destinations whose route AddRoute added; an entry is dropped when DeleteRoute succeeds.
        /// </summary>
        private readonly IPAddressConcurrentSet _addedRoutes = new IPAddressConcurrentSet();

        public RouteService(IStaticRouteService staticRouteService, INetworkAdapterInfoService networkAdapterInfoService, ITunnelConnectionInfo tunnelConnectionInfo)
        {
            _ = Check.NotNull(staticRouteService, nameof(staticRouteService));
            _ = Check.NotNull(networkAdapterInfoService, nameof(networkAdapterInfoService));
            _ = Check.NotNull(tunnelConnectionInfo, nameof(tunnelConnectionInfo));

            _staticRouteService = staticRouteService;
            _vpnGatewayIPAddressCache = new VpnGatewayIPAddressCache(networkAdapterInfoService, tunnelConnectionInfo);
        }

        public bool AddRoute(IPAddress destination)
        {
            _ = Check.NotNull(destination, nameof(destination));

            // A destination that is already added returns false before any routing work or
            // logging.
            if (_addedRoutes.Contains(destination))
            {
                return false;
            }

            Logger.Trace(CultureInfo.InvariantCulture, "{0}: {1}", "Add", destination);

            if (_vpnGatewayIPAddressCache.TryGetBestRoute(destination.AddressFamily, out var route))
            {
                var metric = route.metric;
                var gateway = route.remoteAddress;

                // A prefix built from the destination alone is routed via the cached gateway on
                // the tunnel's interface index, with the tunnel interface metric.
                var isAdded = _staticRouteService.AddRoute(IPNetworkPrefix.CreateDirect(destination), gateway, _vpnGatewayIPAddressCache.Index, metric);

                if (isAdded)
                {
                    _ = _addedRoutes.Add(destination);
                }

                // The check queries the OS routing table, so it runs only when warnings would be
                // logged; it warns when, after a successful add, the best interface for the
                // destination is not the tunnel interface.
                if (Logger.IsWarnEnabled)
                {
                    // Validates that windows routes the traffic through the same route as the one that was added.
                    var actualInterface = RoutingTable.GetBestInterfaceForAddress(destination);

                    if (isAdded && actualInterface != _vpnGatewayIPAddressCache.Index)
                    {
                        Logger.Warn(CultureInfo.InvariantCulture, "Route {0} via {1} on interface {2} instead of interface {3}.", destination, gateway, actualInterface, _vpnGatewayIPAddressCache.Index);
                    }
                }

                return isAdded;
            }

            // Reached when the cache has no entry for the destination's family: for example, any
            // IPv6 address, or IPv4 before the first InfoChanged or after a failed lookup.
            Logger.Warn(CultureInfo.InvariantCulture, "No route available for {0}.", destination);
            return false;
        }

        public bool DeleteRoute(IPAddress destination)
        {
            _ = Check.NotNull(destination, nameof(destination));

            Logger.Trace(CultureInfo.InvariantCulture, "{0}: {1}", "Remove", destination);

            // Uses the interface-index entry, not the best-route entry. Deletion is attempted even
            // for destinations this service never added, and the set changes only when the delete
            // succeeds.
            var isRemoved = _vpnGatewayIPAddressCache.TryGetInterface(destination.AddressFamily, out var info) && _staticRouteService.DeleteRoute(IPNetworkPrefix.CreateDirect(destination), info.remoteAddress, (NetworkInterfaceIndex)info.interfaceIndex);

            if (isRemoved)
            {
                _ = _addedRoutes.Remove(destination);
            }

            return isRemoved;
        }

        public void Dispose()
        {
            _vpnGatewayIPAddressCache.Dispose();
        }

        /// <summary>
        /// Per-family snapshot of the tunnel gateway, metric and interface index; the dictionaries
        /// are read and written only under _updateLock.
        /// </summary>
        private sealed class VpnGatewayIPAddressCache : IDisposable
        {
            private readonly INetworkAdapterInfoService _networkAdapterInfoService;
            private readonly ITunnelConnectionInfo _tunnelConnectionInfo;

            // The key is the AddressFamily.

            // It stores the best route constituted by the interface metric and the gateway's address.
            private readonly Dictionary<AddressFamily, (int metric, IPAddress remoteAddress)> _bestRoutes = new Dictionary<AddressFamily, (int metric, IPAddress remoteAddress)>();

            // It stores the interface index of the tunnel adapter and the gateway's address.
            private readonly Dictionary<AddressFamily, (int interfaceIndex, IPAddress remoteAddress)> _addressIndices = new Dictionary<AddressFamily, (int interfaceIndex, IPAddress remoteAddress)>();

            private readonly object _updateLock = new object();

            /// <summary>
            /// Written after the lock is released at the end of UpdateRoutes; holds the default
            /// value until the first InfoChanged.
            /// </summary>
            private NetworkInterfaceIndex _index;

            public VpnGatewayIPAddressCache(INetworkAdapterInfoService networkAdapterInfoService, ITunnelConnectionInfo tunnelConnectionInfo)
            {
                _networkAdapterInfoService = networkAdapterInfoService;
                _tunnelConnectionInfo = tunnelConnectionInfo;

                _networkAdapterInfoService.InfoChanged += NetworkAdapterInfoServiceOnInfoChanged;
            }

            public NetworkInterfaceIndex Index
            {
                get => _index;
                private set => _index = value;
            }

            public bool TryGetBestRoute(AddressFamily family, out (int metric, IPAddress remoteAddress) info)
            {
                lock (_updateLock)
                {
                    return _bestRoutes.TryGetValue(family, out info);
                }
            }

            public bool TryGetInterface(AddressFamily family, out (int interfaceIndex, IPAddress remoteAddress) info)
            {
                lock (_updateLock)
                {
                    return _addressIndices.TryGetValue(family, out info);
                }
            }

            public void Dispose()
            {
                _networkAdapterInfoService.InfoChanged -= NetworkAdapterInfoServiceOnInfoChanged;
            }

            private void NetworkAdapterInfoServiceOnInfoChanged(object sender, EventArgs e)
            {
                UpdateRoutes();
            }

            private void UpdateRoutes()
            {
                lock (_updateLock)
                {
                    // This adapter is virtual. The gateway address is provided by the endpoint.
                    try
                    {
                        // Only the IPv4 entries are written; the metric is read from the tunnel
                        // adapter's IPv4 interface settings.
                        var metric = IPInterface.GetInterfaceInfo(_networkAdapterInfoService.TunnelAdapterInterfaceIndex, AddressFamily.InterNetwork).Metric;
                        var gateway = _tunnelConnectionInfo.RemoteAddress;

                        _bestRoutes[AddressFamily.InterNetwork] = (metric, gateway);
                        _addressIndices[AddressFamily.InterNetwork] = ((int)_networkAdapterInfoService.TunnelAdapterInterfaceIndex, gateway);
                    }
                    catch (NetworkInformationException ex)
                    {
                        // On a lookup failure the IPv4 best route is removed, so AddRoute reports
                        // no route for IPv4, while an interface entry from an earlier update stays
                        // and DeleteRoute can still use it.
                        Logger.Warn("Failed to get interface info for family {0} ({1}).", AddressFamily.InterNetwork, ex.Message);
                        _ = _bestRoutes.Remove(AddressFamily.InterNetwork);
                    }
                }

                // Runs outside the lock, and also after a failed lookup.
                Index = _networkAdapterInfoService.TunnelAdapterInterfaceIndex;
            }
        }
    }
}
