using System;
using System.Collections.Generic;

namespace Foundation.Vpn.WireGuard
{
    /// <summary>
    /// The server side of a WireGuard session: where to connect, the keys and the addresses.
    /// </summary>
    internal sealed class WireGuardConfiguration
    {
        public static readonly WireGuardConfiguration Empty = new WireGuardConfiguration();

        /// <summary>Host of the API the session was made with.</summary>
        public string ApiEndpoint { get; set; }

        /// <summary>The client's address inside the tunnel.</summary>
        public string ClientIP { get; set; }

        public IReadOnlyList<string> DnsAddresses { get; set; } = Array.Empty<string>();

        public string RemoteIP { get; set; }

        public int RemotePort { get; set; }

        public string SessionId { get; set; }

        /// <summary>The server's public key.</summary>
        public string PublicKey { get; set; }
    }
}
