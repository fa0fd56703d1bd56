using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace Foundation.Networking
{
    /// <summary>
    /// Lists the network interfaces of this machine.
    /// </summary>
    public interface INetworkInterfaceCatalog
    {
        IEnumerable<NetworkInterface> GetAllNetworkInterfaces();
    }
}
