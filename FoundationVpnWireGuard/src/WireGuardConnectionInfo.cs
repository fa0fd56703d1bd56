/*
 * Builds a read-only snapshot of an established WireGuard connection from the attempt info and the
 * parsed tunnel configuration, and reports live traffic counters. The constructor copies
 * addresses, options and credentials, loads the native library through the loader, and resolves
 * two interface indexes. The primary index comes from the routing table's best route to the IPv4
 * default gateway. The virtual index comes from the interface whose name equals the config file
 * name without its extension. GetStatistics and Dispose share one lock, so the lazily opened
 * Adapter handle is never read and released at the same time.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Foundation.Annotations;
using Foundation.Common.Networking;
using Foundation.Networking;
using Foundation.Vpn.WireGuard.Tunnel;
using NLog;

namespace Foundation.Vpn.WireGuard
{
    sealed class WireGuardConnectionInfo : IVpnConnectionInfo, IDisposable
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly ILibraryLoader _libraryLoader;
        private readonly string _connectionName;
        private readonly object _lock;

        private Adapter _adapter;
        private VpnConnectionCounters _connectionCounters;

        public WireGuardConnectionInfo(
            IVpnConnectionAttemptInfo attemptInfo, 
            INetworkInterfaceCatalog networkInterfaceCatalog, 
            ILibraryLoader libraryLoader,
            WireGuardConfiguration configuration,
            string configFilePath)
        {
            Check.NotNull(attemptInfo, nameof(attemptInfo));
            Check.NotNull(networkInterfaceCatalog, nameof(networkInterfaceCatalog));
            Check.NotNull(libraryLoader, nameof(libraryLoader));
            Check.NotNull(configuration, nameof(configuration));
            Check.NotNull(configFilePath, nameof(configFilePath));

            // Never fails: ParseSessionId falls back to a fresh random GUID when the text cannot
            // be parsed.
            SessionId = ParseSessionId(configuration.SessionId);
            AttemptId = attemptInfo.Properties.ConnectionAttemptId;
            // IPAddress.Parse throws on malformed RemoteIP or ClientIP text, so construction fails
            // outright instead of producing a partially filled object.
            ServerEndPoint = new IPEndPoint(IPAddress.Parse(configuration.RemoteIP), configuration.RemotePort);
            RemoteAddress = IPAddress.Parse(configuration.ClientIP);
            Protocol = attemptInfo.Protocol;
            VirtualLocation = attemptInfo.Options.VirtualLocation;
            // Only partner configurations carry a server name. Other attempt types get an empty
            // string, and a partner with no Server gets null.
            ServerName = attemptInfo is WireGuardPartnerConnectionConfiguration partnerConfiguration ? partnerConfiguration.Server?.Name : String.Empty;
            EnableBypassDomains = attemptInfo.Options.EnableBypassDomains;
            EnableRouteDomains = attemptInfo.Options.EnableRouteDomains;

            BackendMode = attemptInfo.Properties.BackendMode;
            Credentials = attemptInfo.Credentials;

            _libraryLoader = libraryLoader;
            // The library is loaded before any adapter access. GetStatistics later checks IsLoaded
            // and skips the native calls if loading did not take effect.
            _libraryLoader.Load();

            // For example, a path ending in wg0.conf gives "wg0". That name is used both to find
            // the virtual interface and to open the Adapter.
            _connectionName = System.IO.Path.GetFileNameWithoutExtension(configFilePath);
            _lock = new object();

            var networkInterfaces = networkInterfaceCatalog.GetAllNetworkInterfaces().ToArray();

            // If the routing lookup fails, the index falls back to Loopback. If no interface has
            // the connection name, the virtual index falls back to Unknown.
            PrimaryNetworkAdapterId = GetPrimaryNetworkInterfaceIndex() ?? NetworkInterfaceIndex.Loopback;
            VirtualNetworkAdapterId = GetVirtualNetworkInterfaceIndex(networkInterfaces, _connectionName) ?? NetworkInterfaceIndex.Unknown;
        }

        /// <summary>
        /// Tries the text as a GUID first. Otherwise it drops the first character and removes the
        /// template-profile marker before trying again, so a single leading character before valid
        /// GUID text still parses. If both attempts fail, it returns a new random GUID.
        /// </summary>
        private static Guid ParseSessionId(string sessionId)
        {
            if (Guid.TryParse(sessionId, out Guid s))
                return s;
            else if (!string.IsNullOrEmpty(sessionId) && Guid.TryParse(sessionId.Substring(1).Replace(Constants.VpnAdapterConfigurationTemplateProfileEmpty, string.Empty), out Guid s1))
                return s1;

            return Guid.NewGuid();
        }

        private static NetworkInterfaceIndex? GetPrimaryNetworkInterfaceIndex() 
        {
            try
            {
                // Only NetworkInformationException is caught and logged, which gives null. Any
                // other exception from the routing calls propagates out of the constructor.
                NetworkInterfaceIndex primaryNetworkInterfaceIndex = RoutingTable.GetBestInterfaceForAddress(RoutingTable.GetDefaultGatewayAddress(AddressFamily.InterNetwork));

                return primaryNetworkInterfaceIndex;
            }
            catch (NetworkInformationException e)
            {
                Logger.Warn(e, $"Failed to obtain primary network interface index");
            }

            return null;
        }

        private static NetworkInterfaceIndex? GetVirtualNetworkInterfaceIndex(NetworkInterface[] networkInterfaces, string connectionName)
        {
            // Takes the first interface whose name matches exactly, using ordinal, case-sensitive
            // comparison. When there is no match, the null passes through GetInterfaceIndex and
            // comes back as null.
            int? index = GetInterfaceIndex(networkInterfaces.FirstOrDefault(networkInterface => networkInterface.Name == connectionName));

            if (index == null)
                return null;

            return (NetworkInterfaceIndex)index;
        }

        private static int? GetInterfaceIndex(NetworkInterface networkInterface)
        {
            NetworkInterfaceIndex index = default;

            // A missing interface or a failed TryGetIndex both give null, so callers cannot tell
            // the two cases apart.
            if (networkInterface == null || !networkInterface.TryGetIndex(ref index))
                return null;

            return (int)index;
        }

        /// <summary>
        /// Reopens the adapter when it has never been opened or its handle is invalid or closed,
        /// then sums received and sent bytes over all peers. For example, peers with RxBytes 100
        /// and 250 give 350 received. The result is cached, so a Win32Exception, or a library that
        /// is not loaded, returns the last successful counters, or the default value if none have
        /// succeeded yet.
        /// </summary>
        public VpnConnectionCounters GetStatistics()
        {
            lock (_lock)
            {
                if (_libraryLoader.IsLoaded)
                {
                    try
                    {
                        ulong rxBytes = 0, txBytes = 0;

                        if (_adapter == null || _adapter.IsInvalidOrClosed)
                        {
                            _adapter = new Adapter(_connectionName);
                        }

                        var configuration = _adapter.GetConfiguration();

                        // A configuration with no peer list leaves both sums at zero, and zero
                        // counters replace the cached ones.
                        if (configuration.Peers != null)
                        {
                            foreach (var peer in configuration.Peers)
                            {
                                rxBytes += peer.RxBytes;
                                txBytes += peer.TxBytes;
                            }
                        }

                        _connectionCounters = new VpnConnectionCounters((Int64) rxBytes, (Int64) txBytes);
                    }
                    catch (Win32Exception)
                    {
                    }
                }

                return _connectionCounters;
            }
        }

        /// <summary>
        /// Takes the same lock as GetStatistics, so disposal cannot run in the middle of a
        /// statistics read. It releases the adapter before the library loader.
        /// </summary>
        public void Dispose()
        {
            lock (_lock)
            {
                _adapter?.Dispose();
                _libraryLoader.Dispose();
            }
        }

        /// <inheritdoc cref="IVpnConnectionInfo.ServerName"/>
        public string ServerName { get; }

        /// <inheritdoc cref="IVpnConnectionInfo.BackendMode"/>
        public VpnBackendMode BackendMode { get; }

        /// <inheritdoc cref="IVpnConnectionInfo.ProtocolVersion"/>
        public string ProtocolVersion => null;

        /// <inheritdoc cref="IVpnConnectionInfo.Protocol"/>
        public string Protocol { get; }

        /// <inheritdoc cref="IVpnConnectionInfo.SessionId"/>
        public Guid SessionId { get; }

        /// <inheritdoc cref="IVpnConnectionInfo.AttemptId"/>
        public Guid AttemptId { get; }

        /// <inheritdoc cref="IVpnConnectionInfo.VirtualLocation"/>
        public VpnLocation VirtualLocation { get; }

        /// <inheritdoc cref="IVpnConnectionInfo.PrimaryNetworkAdapterId"/>
        public NetworkInterfaceIndex PrimaryNetworkAdapterId { get; }

        /// <inheritdoc cref="IVpnConnectionInfo.VirtualNetworkAdapterId"/>
        public NetworkInterfaceIndex VirtualNetworkAdapterId { get; }

        /// <inheritdoc cref="IVpnConnectionInfo.ServerEndPoint"/>
        public IPEndPoint ServerEndPoint { get; }

        /// <inheritdoc cref="IVpnConnectionInfo.RemoteAddress"/>
        public IPAddress RemoteAddress { get; }

        /// <inheritdoc cref="IVpnConnectionInfo.EnableBypassDomains"/>
        public bool EnableBypassDomains { get; }

        /// <inheritdoc cref="IVpnConnectionInfo.EnableRouteDomains"/>
        public bool EnableRouteDomains { get; }

        /// <inheritdoc cref="IVpnConnectionInfo.Credentials"/>
        public System.Net.NetworkCredential Credentials { get; }
    }
}
