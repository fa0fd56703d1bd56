/*
 * Exposes the credentials' server list as ProvidedServer values, converting each IPv4 and IPv6
 * field with ToIPAddress.
 */
using System.Collections.Generic;
using System.Linq;
using Foundation.Common.Extensions;
using UnifiedSDK.Core.Model;

namespace Foundation.Backend.UnifiedSdk.NodeDiscovery;

public class IpsecVpnNodeDiscoveryResult : VpnNodeDiscoveryResultBase
{
    public IpsecVpnNodeDiscoveryResult(string carrierId, Credentials credentials) : base(carrierId, credentials)
    {
    }

    /// <summary>
    /// The projection is lazy, so each enumeration re-reads Credentials.Servers and builds new
    /// objects.
    /// </summary>
    public IEnumerable<ProvidedServer> ProvidedServers => Credentials.Servers.Select(p => new ProvidedServer(p.Name, p.Address, p.IPv4.ToIPAddress(), p.IPv6.ToIPAddress()));
}
