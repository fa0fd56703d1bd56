/*
 * Declares adding and deleting a bypass route for one destination address; each returns a bool.
 */
namespace Foundation.Vpn.Firewall.BypassDomains
{
    internal interface IBypassRouteService
    {
        bool AddBypassRoute(System.Net.IPAddress destination);

        bool DeleteBypassRoute(System.Net.IPAddress destination);
    }
}
