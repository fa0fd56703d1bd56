/*
 * Adapts RoutingTable's add and delete calls into boolean results. A NetworkInformationException
 * is logged as a warning and reported as false, while every other exception type propagates to the
 * caller.
 */
using System.Net;
using System.Net.NetworkInformation;
using Foundation.Common.Networking;
using JetBrains.Annotations;
using NLog;

namespace Foundation.Networking.Routing
{
  internal sealed class StaticRouteService : IStaticRouteService
  {
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

    /// <inheritdoc />
    public bool AddRoute(IPNetworkPrefix destinationNetwork,
                         IPAddress gateway,
                         NetworkInterfaceIndex interfaceIndex,
                         int metric)
    {
      try
      {
        // The metric is passed straight through and is not checked here.
        RoutingTable.AddRoute(destinationNetwork, gateway, interfaceIndex, metric);
        return true;
      }
      catch (NetworkInformationException ex)
      {
        Logger.Warn(ex, "Failed to create route to {0} via {1}", destinationNetwork, gateway);
        return false;
      }
    }

    /// <inheritdoc />
    public bool DeleteRoute(IPNetworkPrefix destinationNetwork,
                            IPAddress gateway,
                            NetworkInterfaceIndex interfaceIndex)
    {
      try
      {
        // Deletion identifies the route by its destination, gateway and interface, and takes no
        // metric.
        RoutingTable.DeleteRoute(destinationNetwork, gateway, interfaceIndex);
        return true;
      }
      catch (NetworkInformationException ex)
      {
        Logger.Warn(ex, "Failed to delete route to {0} via {1}", destinationNetwork, gateway);
        return false;
      }
    }
  }
}
