using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Foundation.Common.Networking
{
    /// <summary>
    /// Looks up the interface behind a <see cref="NetworkInterfaceIndex"/>.
    /// </summary>
    public static class NetworkInterfaceIndexExtensions
    {
        /// <summary>
        /// Follows the interface stack down from the index to the interface it is layered on, so a
        /// virtual interface on top of a network card gives the card's index. An index with nothing
        /// below it gives itself.
        /// </summary>
        public static NetworkInterfaceIndex GetTheLowestInterfaceInStack(this NetworkInterfaceIndex index)
        {
            if (index == NetworkInterfaceIndex.Unknown)
            {
                return index;
            }

            IpHelperNative.Check(IpHelperNative.GetIfStackTable(out var table));
            var stack = IpHelperNative.ReadTable<IpHelperNative.MIB_IFSTACK_ROW>(table, 4);

            var current = index.Value;
            var visited = new HashSet<uint> { current };
            while (true)
            {
                var lower = stack.FirstOrDefault(row => row.HigherLayerInterfaceIndex == current && row.LowerLayerInterfaceIndex != 0);
                // A row pointing back up the stack would loop forever; the walk stops there.
                if (lower.LowerLayerInterfaceIndex == 0 || !visited.Add(lower.LowerLayerInterfaceIndex))
                {
                    return new NetworkInterfaceIndex(current);
                }

                current = lower.LowerLayerInterfaceIndex;
            }
        }

        /// <summary>
        /// False when no interface has the index.
        /// </summary>
        public static bool IsUp(this NetworkInterfaceIndex index)
        {
            return index.TryGetNetworkInterface(out var networkInterface) && networkInterface.OperationalStatus == OperationalStatus.Up;
        }

        /// <summary>
        /// Throws <see cref="NetworkInformationException"/> when no interface has the index.
        /// </summary>
        public static bool IsTunnel(this NetworkInterfaceIndex index)
        {
            if (!index.TryGetNetworkInterface(out var networkInterface))
            {
                throw new NetworkInformationException(IpHelperNative.ERROR_NOT_FOUND);
            }

            return networkInterface.NetworkInterfaceType == NetworkInterfaceType.Tunnel;
        }

        /// <summary>
        /// <see cref="NetworkInterfaceType.Unknown"/> when no interface has the index.
        /// </summary>
        public static NetworkInterfaceType GetNetworkInterfaceType(this NetworkInterfaceIndex index)
        {
            return index.TryGetNetworkInterface(out var networkInterface) ? networkInterface.NetworkInterfaceType : NetworkInterfaceType.Unknown;
        }

        public static Guid GetNetworkInterfaceGuid(this NetworkInterfaceIndex index)
        {
            IpHelperNative.Check(IpHelperNative.ConvertInterfaceIndexToLuid(index.Value, out var luid));
            IpHelperNative.Check(IpHelperNative.ConvertInterfaceLuidToGuid(ref luid, out var guid));
            return guid;
        }

        public static bool TryCreateFromGuid(Guid interfaceGuid, out NetworkInterfaceIndex index)
        {
            index = NetworkInterfaceIndex.Unknown;
            if (IpHelperNative.ConvertInterfaceGuidToLuid(ref interfaceGuid, out var luid) != IpHelperNative.NO_ERROR
                || IpHelperNative.ConvertInterfaceLuidToIndex(ref luid, out var value) != IpHelperNative.NO_ERROR)
            {
                return false;
            }

            index = new NetworkInterfaceIndex(value);
            return true;
        }

        /// <summary>
        /// The interface's index for the family, or <see cref="NetworkInterfaceIndex.Unknown"/>
        /// when it does not run that family.
        /// </summary>
        internal static NetworkInterfaceIndex GetIndex(NetworkInterface networkInterface, AddressFamily family)
        {
            var properties = networkInterface.GetIPProperties();
            if (family == AddressFamily.InterNetwork && networkInterface.Supports(NetworkInterfaceComponent.IPv4))
            {
                var ipv4 = properties.GetIPv4Properties();
                return ipv4 != null ? (NetworkInterfaceIndex)ipv4.Index : NetworkInterfaceIndex.Unknown;
            }

            if (family == AddressFamily.InterNetworkV6 && networkInterface.Supports(NetworkInterfaceComponent.IPv6))
            {
                var ipv6 = properties.GetIPv6Properties();
                return ipv6 != null ? (NetworkInterfaceIndex)ipv6.Index : NetworkInterfaceIndex.Unknown;
            }

            return NetworkInterfaceIndex.Unknown;
        }

        private static bool TryGetNetworkInterface(this NetworkInterfaceIndex index, out NetworkInterface networkInterface)
        {
            networkInterface = null;
            if (index == NetworkInterfaceIndex.Unknown)
            {
                return false;
            }

            networkInterface = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(candidate =>
                GetIndex(candidate, AddressFamily.InterNetwork) == index || GetIndex(candidate, AddressFamily.InterNetworkV6) == index);
            return networkInterface != null;
        }
    }
}
