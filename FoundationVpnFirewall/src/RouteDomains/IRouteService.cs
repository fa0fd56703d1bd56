/*
 * Declares adding and deleting a route for one destination address; each returns a bool.
 */
namespace Foundation.Vpn.Firewall.RouteDomains
{
    internal interface IRouteService
    {
        bool AddRoute(System.Net.IPAddress destination);

        bool DeleteRoute(System.Net.IPAddress destination);
    }
}
