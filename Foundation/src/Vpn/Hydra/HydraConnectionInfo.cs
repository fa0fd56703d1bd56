/*
 * Snapshots the state of an established Hydra connection for its callers. Identifiers, protocol
 * and version, virtual location, domain flags, credentials and adapter indices are read once in
 * the constructor, from the attempt info and the MelraDor host. The server endpoint comes from the
 * host's connection log, and the server name is looked up from that endpoint. Traffic statistics
 * are the only live part: the instance subscribes to the host's TrafficChanged event and keeps the
 * latest counters, so Dispose must be called to unsubscribe and drop the host's reference to this
 * handler.
 */
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Networking;
using Foundation.Backend.UnifiedSdk.NodeDiscovery;
using Foundation.ExtProc.Hydra;
using System;
using System.Net;

namespace Foundation.Vpn.Hydra
{
    internal sealed class HydraConnectionInfo : IVpnConnectionInfo, IDisposable
    {
        private readonly MelraDor host;
        /// <summary>
        /// OnTrafficChanged replaces this value as a whole; it holds its default value until the
        /// host raises its first traffic event.
        /// </summary>
        private VpnConnectionCounters statistics;
        private readonly VpnBackendMode backendMode;
        private readonly string protocolVersion;
        private readonly string protocol;
        private readonly string serverName;
        private readonly Guid sessionId;
        private readonly Guid attemptId;
        private readonly VpnLocation virtualLocation;
        private readonly NetworkInterfaceIndex primaryAdapterId;
        private readonly NetworkInterfaceIndex virtualAdapterId;
        private readonly IPEndPoint remoteEndPoint;
        private readonly IPAddress remoteAddress;
        private readonly bool enableBypassDomains;
        private readonly bool enableRouteDomains;
        private readonly NetworkCredential credential;

        public HydraConnectionInfo(MelraDor host,
            NetworkDeviceInfo info,
            IVpnConnectionAttemptInfo attemptInfo,
            INetworkInterfaceConfigurationSuggestion configurationSuggestion,
            HydraRoutesConfiguration routesConfiguration)
        {
            Check.NotNull(host, nameof(host));
            Check.NotNull(attemptInfo, nameof(attemptInfo));

            this.host = host;
            backendMode = attemptInfo.Properties.BackendMode;
            primaryAdapterId = (NetworkInterfaceIndex)info.PrimaryAdapterIndex;
            // A missing virtual adapter index becomes NetworkInterfaceIndex.Unknown instead of
            // failing the cast.
            virtualAdapterId = (NetworkInterfaceIndex)(info.VirtualAdapterIndex ?? (int)NetworkInterfaceIndex.Unknown);
            attemptId = attemptInfo.Properties.ConnectionAttemptId;
            sessionId = host.QuerySessionId();
            protocolVersion = host.QueryProtocolVersion();
            protocol = attemptInfo.Protocol;
            virtualLocation = attemptInfo.Options.VirtualLocation;
            enableBypassDomains = attemptInfo.Options.EnableBypassDomains;
            enableRouteDomains = attemptInfo.Options.EnableRouteDomains;
            credential = attemptInfo.Credentials;

            var serverEntry = HydraConnectionLogHelper.GetConnectedServerEntry(host.QueryConnectionLog());
            remoteEndPoint = new IPEndPoint(serverEntry?.Address ?? IPAddress.Any, serverEntry?.Port ?? 443);
            // This reads ServerEndPoint, so it must stay after the endpoint is assigned above. A
            // null routes configuration leaves ServerName null.
            serverName = routesConfiguration?.TryGetServerName(ServerEndPoint.Address);
            remoteAddress = configurationSuggestion.Configuration.RemoteAddress;
            // The subscription comes last, after every field is set; the handler writes only the
            // statistics field.
            host.TrafficChanged += OnTrafficChanged;
        }

        public VpnBackendMode BackendMode => backendMode;
        public string ProtocolVersion => protocolVersion;
        public string Protocol => protocol;
        public string ServerName => serverName;
        public Guid SessionId => sessionId;
        public Guid AttemptId => attemptId;
        public VpnLocation VirtualLocation => virtualLocation;
        public NetworkInterfaceIndex PrimaryNetworkAdapterId => primaryAdapterId;
        public NetworkInterfaceIndex VirtualNetworkAdapterId => virtualAdapterId;
        public IPEndPoint ServerEndPoint => remoteEndPoint;
        public IPAddress RemoteAddress => remoteAddress;
        public bool EnableBypassDomains => enableBypassDomains;
        public bool EnableRouteDomains => enableRouteDomains;
        public NetworkCredential Credentials => credential;

        public void Dispose()
        {
            host.TrafficChanged -= OnTrafficChanged;
        }

        public VpnConnectionCounters GetStatistics()
        {
            return statistics;
        }

        private void OnTrafficChanged(object sender, ValueEventArgs<TrafficCounters> a)
        {
            // Each event builds a new counters value from Rx and Tx, so GetStatistics returns the
            // totals from the most recent event.
            statistics = new VpnConnectionCounters(a.Value.Rx, a.Value.Tx);
        }
    }
}
