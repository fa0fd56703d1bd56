using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Reactive;
using Foundation.ServiceDiscovery;
using Newtonsoft.Json.Linq;
using UnifiedSDK.Core.Model;

namespace Foundation.Vpn.WireGuard
{
    /// <summary>
    /// The WireGuard servers of a virtual location, from the WireGuardServers configuration
    /// section: {"servers": [{"name", "address", "ipv4", "ipv6", "port"}]}.
    /// </summary>
    internal sealed class WireGuardServerCatalog
    {
        private static readonly Reason ServersReason = new Reason("WireGuardServerCatalog", Reason.ReasonTrigger.System);
        private readonly IConfigurationDiscoverer configurationDiscoverer;

        public WireGuardServerCatalog([NotNull] IConfigurationDiscoverer configurationDiscoverer)
        {
            this.configurationDiscoverer = Check.NotNull(configurationDiscoverer, nameof(configurationDiscoverer));
        }

        public async Task<IReadOnlyList<ProvidedServer>> GetServersAsync([NotNull] VpnLocation virtualLocation, CancellationToken cancellationToken)
        {
            Check.NotNull(virtualLocation, nameof(virtualLocation));

            // Takes the next value of the section for this location; the token is passed to this
            // wait and to the JSON read.
            var section = await configurationDiscoverer
                .GetObservable(SectionKeys.WireGuardServers, ServersReason, builder => builder.WithVirtualLocation(virtualLocation))
                .GetNextAsync(cancellationToken)
                .ConfigureAwait(false);

            // A missing section gives an empty list, which CreateConnectionAttemptAsync turns into
            // a VpnException.
            if (section.IsNull())
            {
                return Array.Empty<ProvidedServer>();
            }

            var json = await section.ToJsonObjectAsync(cancellationToken).ConfigureAwait(false);

            // A missing or non-array "servers" gives no servers; non-object entries and entries
            // without an address are dropped, and a missing port becomes 0.
            return (json["servers"] as JArray ?? new JArray())
                .OfType<JObject>()
                .Select(server => new ProvidedServer
                {
                    Name = (string)server["name"],
                    Address = (string)server["address"],
                    IPv4 = (string)server["ipv4"],
                    IPv6 = (string)server["ipv6"],
                    Port = (int?)server["port"] ?? 0
                })
                .Where(server => !string.IsNullOrEmpty(server.Address))
                .ToArray();
        }
    }
}
