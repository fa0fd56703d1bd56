using System.Net;
using Foundation.Common.Networking;

namespace Foundation.Networking.Routing
{
    /// <summary>
    /// Adds and deletes routes; a route that cannot be changed gives false.
    /// </summary>
    public interface IStaticRouteService
    {
        bool AddRoute(IPNetworkPrefix destinationNetwork, IPAddress gateway, NetworkInterfaceIndex interfaceIndex, int metric);

        bool DeleteRoute(IPNetworkPrefix destinationNetwork, IPAddress gateway, NetworkInterfaceIndex interfaceIndex);
    }
}
