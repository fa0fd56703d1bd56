// Stand-in for the VPN SDK's model types (UnifiedSDK.Core.Model).
using System.Collections.Generic;

namespace UnifiedSDK.Core.Model
{
    /// <summary>
    /// The servers and the user name and password a tunnel logs in to them with.
    /// </summary>
    public class Credentials
    {
        public List<ProvidedServer> Servers { get; } = new List<ProvidedServer>();

        public string UserName { get; set; }

        public string UserPassword { get; set; }

        /// <summary>Routes configuration as JSON, when the backend sends one.</summary>
        public string HydraRoutesJson { get; set; }
    }

    /// <summary>
    /// One server a tunnel can connect to.
    /// </summary>
    public class ProvidedServer
    {
        public string Name { get; set; }

        public string Address { get; set; }

        public string IPv4 { get; set; }

        public string IPv6 { get; set; }

        public int Port { get; set; }
    }

    /// <summary>
    /// A proxy a tunnel may go through.
    /// </summary>
    public class ProxyServer
    {
        public string Address { get; set; }

        public int Port { get; set; }
    }
}
