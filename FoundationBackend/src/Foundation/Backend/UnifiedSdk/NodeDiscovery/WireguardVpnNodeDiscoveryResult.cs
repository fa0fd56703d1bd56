/*
 * Wireguard node discovery result that exposes the credentials' server entries as ProvidedServer
 * records.
 */
using System.Collections.Generic;
using System.Linq;
using Foundation.Common.Extensions;
using JetBrains.Annotations;
using UnifiedSDK.Core.Model;

namespace Foundation.Backend.UnifiedSdk.NodeDiscovery;

/// <summary>
///     Represents node discovery result for Wireguard VPN.
/// </summary>
[PublicAPI]
public class WireguardVpnNodeDiscoveryResult : VpnNodeDiscoveryResultBase
{
    public WireguardVpnNodeDiscoveryResult(string carrierId, Credentials credentials) : base(carrierId, credentials)
    {
    }

    /// <summary>
    /// The projection is lazy, so each enumeration builds fresh records and converts IPv4 and IPv6
    /// through ToIPAddress.
    /// </summary>
    public IEnumerable<ProvidedServer> ProvidedServers =>
        Credentials.Servers.Select(p => new ProvidedServer(p.Name, p.Address, p.IPv4.ToIPAddress(), p.IPv6.ToIPAddress()));
}
