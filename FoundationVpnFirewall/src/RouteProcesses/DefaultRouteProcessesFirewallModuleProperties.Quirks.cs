namespace Foundation.Vpn.Firewall.RouteProcesses
{
    /// <summary>
    /// The quirks that can override the route-processes settings.
    /// </summary>
    internal sealed partial class DefaultRouteProcessesFirewallModuleProperties
    {
        private const string QuirkContainerName = "Firewall";
        private const string QuirkCombinationRouteProcessesEnabled = "RouteProcessesEnabled";
        private const string QuirkCombinationRouteProcesses = "RouteProcesses";
    }
}
