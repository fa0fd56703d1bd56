/*
 * Describes an established WireGuard tunnel. The session and attempt ids, addresses, protocol,
 * location, domain options and credentials are fixed in the constructor. The adapter indexes are
 * read from the tunnel provider on each access. Traffic counters are refreshed from TrafficChanged
 * events until Dispose unhooks the handler. For partner configurations the server endpoint and
 * name come from the SDK's connected-server info; other configurations take the endpoint from the
 * WireGuard configuration.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using Foundation.Annotations;
using UnifiedSDK.Core.Model;
using UnifiedSDK.Tunnel;
using UnifiedSDK.Tunnel.Model.Common;
using UnifiedSDK.Tunnel.Model.Tunnel;

namespace Foundation.Vpn.WireGuard
{
    internal sealed class WireGuardPartnerConnectionInfo : IVpnConnectionInfo, IDisposable
    {
        private readonly ITunnelProvider _tunnel;

        private readonly ITunnelNotifications _tunnelNotifications;

        private ProvidedServer _connectedServer;

        private VpnConnectionCounters _counters;

        public WireGuardPartnerConnectionInfo(ITunnelProvider tunnelProvider, ITunnelNotifications tunnelNotifications, WireGuardConnectionConfigurationBase attemptInfo, WireGuardConfiguration configuration)
        {
            Check.NotNull(tunnelProvider, nameof(tunnelProvider));
            Check.NotNull(tunnelNotifications, nameof(tunnelNotifications));
            Check.NotNull(attemptInfo, nameof(attemptInfo));
            Check.NotNull(configuration, nameof(configuration));

            SessionId = ParseSessionId(configuration.SessionId);
            AttemptId = attemptInfo.Properties.ConnectionAttemptId;
            // ClientIP, and RemoteIP for non-partner attempts, must be valid IP address text,
            // because IPAddress.Parse throws otherwise.
            RemoteAddress = IPAddress.Parse(configuration.ClientIP);

            Protocol = attemptInfo.Protocol;
            VirtualLocation = attemptInfo.Options.VirtualLocation;

            if (attemptInfo is WireGuardPartnerConnectionConfiguration)
            {
                // A partner attempt asks the SDK's static tunnel provider for the connected
                // server, not the tunnelProvider argument.
                _connectedServer = SdkProvider.TunnelProvider.GetConnectedServerInfo();
                ServerEndPoint = GetEndPoint();
                ServerName = GetServerName();
            }
            else
            {
                ServerEndPoint = new IPEndPoint(IPAddress.Parse(configuration.RemoteIP), configuration.RemotePort);
                ServerName = string.Empty;
            }

            EnableBypassDomains = attemptInfo.Options.EnableBypassDomains;
            EnableRouteDomains = attemptInfo.Options.EnableRouteDomains;

            BackendMode = attemptInfo.Properties.BackendMode;

            Credentials = attemptInfo.Credentials;

            _tunnel = tunnelProvider;
            _tunnelNotifications = tunnelNotifications;

            // This handler stays registered until Dispose, so the notification source keeps a
            // reference to this object until then.
            _tunnelNotifications.TrafficChanged += TunnelTrafficChanged;
        }

        public string ServerName { get; }

        public VpnBackendMode BackendMode { get; }

        public string ProtocolVersion => default;

        public string Protocol { get; }

        public Guid SessionId { get; }

        public Guid AttemptId { get; }

        public VpnLocation VirtualLocation { get; }

        /// <summary>
        /// Each access reads the index from the tunnel again, so it follows the tunnel's current
        /// state rather than a copy taken in the constructor.
        /// </summary>
        public Foundation.Common.Networking.NetworkInterfaceIndex PrimaryNetworkAdapterId => (Foundation.Common.Networking.NetworkInterfaceIndex)_tunnel.PrimaryNetworkInterfaceIndex;

        public Foundation.Common.Networking.NetworkInterfaceIndex VirtualNetworkAdapterId => (Foundation.Common.Networking.NetworkInterfaceIndex)_tunnel.TunnelNetworkInterfaceIndex;

        public IPEndPoint ServerEndPoint { get; }

        public IPAddress RemoteAddress { get; }

        public bool EnableBypassDomains { get; }

        public bool EnableRouteDomains { get; }

        public NetworkCredential Credentials { get; }

        /// <summary>
        /// The text is first parsed as it is. If that fails, the first character is dropped and all
        /// hyphens are removed before a second try. For example, one prefix character followed by
        /// 32 hex digits parses on the second try. If both tries fail, a new random GUID is
        /// returned.
        /// </summary>
        private static Guid ParseSessionId(string sessionId)
        {
            if (Guid.TryParse(sessionId, out Guid guid))
            {
                return guid;
            }

            if (Guid.TryParse(sessionId.Substring(1).Replace("-", string.Empty), out Guid newGuid))
            {
                return newGuid;
            }

            return Guid.NewGuid();
        }

        private void TunnelTrafficChanged(object sender, TrafficCountersEventArgs e)
        {
            // Each event replaces the whole snapshot with the latest received and sent totals.
            // Until the first event arrives, GetStatistics returns the field's default value.
            _counters = new VpnConnectionCounters(e.Rx, e.Tx);
        }

        public void Dispose()
        {
            _tunnelNotifications.TrafficChanged -= TunnelTrafficChanged;
        }

        public VpnConnectionCounters GetStatistics() => _counters;

        private IPEndPoint GetEndPoint()
        {
            if (_connectedServer != null)
            {
                // IPv4 is preferred over IPv6. A null or unparsable address falls through to the
                // next option.
                IPAddress address = IPAddress.None;

                if (_connectedServer.IPv4 != null && IPAddress.TryParse(_connectedServer.IPv4, out address))
                {
                    return new IPEndPoint(address, _connectedServer.Port);
                }

                if (_connectedServer.IPv6 != null && IPAddress.TryParse(_connectedServer.IPv6, out address))
                {
                    return new IPEndPoint(address, _connectedServer.Port);
                }
            }

            // This is reached when there is no connected server or neither address parses. The
            // endpoint is then the any address on port 443.
            return new IPEndPoint(IPAddress.Any, 443);
        }

        private string GetServerName()
        {
            if (_connectedServer != null)
            {
                return _connectedServer.Name;
            }

            return string.Empty;
        }
    }
}
