/*
 * An immutable value describing one static route: destination prefix, gateway and interface index.
 * Two entries are equal when all three fields match. The gateway may be null, and two null
 * gateways compare equal. GetHashCode folds the three fields together with the multiplier 397 and
 * uses 0 for a null gateway, so equal entries always produce equal hashes.
 */
using System;
using System.Net;
using Foundation.Common.Networking;

namespace Foundation.Networking.Routing
{
  [Serializable]
  internal sealed class StaticRouteEntry : IEquatable<StaticRouteEntry>
  {
    public StaticRouteEntry(IPNetworkPrefix destinationNetwork,
                            IPAddress gateway,
                            NetworkInterfaceIndex interfaceIndex)
    {
      DestinationNetwork = destinationNetwork;
      Gateway = gateway;
      InterfaceIndex = interfaceIndex;
    }

    public IPNetworkPrefix DestinationNetwork { get; }

    public IPAddress Gateway { get; }

    public NetworkInterfaceIndex InterfaceIndex { get; }

    /// <inheritdoc />
    public override bool Equals(object obj)
    {
      // Any object that is not a StaticRouteEntry, including null, compares unequal.
      if (ReferenceEquals(this, obj)) return true;
      var other = obj as StaticRouteEntry;
      return other != null && Equals(other);
    }

    /// <inheritdoc />
    public override int GetHashCode() =>
      (((DestinationNetwork.GetHashCode() * 397) ^ (Gateway != null ? Gateway.GetHashCode() : 0)) * 397) ^
      InterfaceIndex.GetHashCode();

    /// <inheritdoc />
    public bool Equals(StaticRouteEntry other)
    {
      if (other == null) return false;
      if (ReferenceEquals(this, other)) return true;
      if (!DestinationNetwork.Equals(other.DestinationNetwork)) return false;
      // The static object.Equals is used because Gateway may be null on either side.
      if (!Equals(Gateway, other.Gateway)) return false;
      if (!InterfaceIndex.Equals(other.InterfaceIndex)) return false;
      return true;
    }
  }
}
