using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Foundation.Annotations;
using Foundation.Common.Networking;

namespace Foundation.Networking
{
    public static class NetworkInterfaceExtensions
    {
        /// <summary>
        /// True when the interface has the index for IPv4 or for IPv6.
        /// </summary>
        public static bool Match([NotNull] this NetworkInterface networkInterface, NetworkInterfaceIndex index)
        {
            Check.NotNull(networkInterface, nameof(networkInterface));
            // Unknown is rejected first. Otherwise an interface lacking one family, whose index
            // for it is Unknown, would match an Unknown argument.
            return index != NetworkInterfaceIndex.Unknown
                   && (NetworkInterfaceIndexExtensions.GetIndex(networkInterface, AddressFamily.InterNetwork) == index
                       || NetworkInterfaceIndexExtensions.GetIndex(networkInterface, AddressFamily.InterNetworkV6) == index);
        }

        public static bool IsUp([NotNull] this NetworkInterface networkInterface)
        {
            Check.NotNull(networkInterface, nameof(networkInterface));
            // Only Up counts. Down, Dormant, Testing and Unknown statuses all read as not up.
            return networkInterface.OperationalStatus == OperationalStatus.Up;
        }

        public static bool IsLoopback([NotNull] this NetworkInterface networkInterface)
        {
            Check.NotNull(networkInterface, nameof(networkInterface));
            // Only the Loopback type counts. Tunnel and other virtual interfaces are not treated
            // as loopback.
            return networkInterface.NetworkInterfaceType == NetworkInterfaceType.Loopback;
        }

        public static IEnumerable<UnicastIPAddressInformation> GetIpAddresses([NotNull] this NetworkInterface networkInterface)
        {
            Check.NotNull(networkInterface, nameof(networkInterface));
            // ToArray takes a snapshot, so later address changes do not alter the returned
            // sequence.
            return networkInterface.GetIPProperties().UnicastAddresses.ToArray();
        }

        /// <summary>
        /// Sets the index to the interface's IPv4 index, or its IPv6 index when it runs no IPv4;
        /// false, leaving the index as it was, when it has neither.
        /// </summary>
        public static bool TryGetIndex([NotNull] this NetworkInterface networkInterface, ref NetworkInterfaceIndex index)
        {
            Check.NotNull(networkInterface, nameof(networkInterface));
            // Example: IPv4 index Unknown and IPv6 index 12 set the index to 12 and return true.
            var found = NetworkInterfaceIndexExtensions.GetIndex(networkInterface, AddressFamily.InterNetwork);
            if (found == NetworkInterfaceIndex.Unknown)
            {
                found = NetworkInterfaceIndexExtensions.GetIndex(networkInterface, AddressFamily.InterNetworkV6);
            }

            if (found == NetworkInterfaceIndex.Unknown)
            {
                return false;
            }

            index = found;
            return true;
        }
    }
}
