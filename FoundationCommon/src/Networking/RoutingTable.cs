using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using Foundation.Annotations;

namespace Foundation.Common.Networking
{
    /// <summary>
    /// The IP routing table of the Windows IP helper API. Failures throw
    /// <see cref="NetworkInformationException"/> with the native error code.
    /// </summary>
    public static class RoutingTable
    {
        /// <summary>
        /// Receives one change of the routing table; the row is empty for the initial notification.
        /// </summary>
        public delegate void IPForwardChangeCallback(IntPtr context, IPForwardRow row, MibNotificationType type);

        /// <summary>
        /// Every route of the family; <see cref="AddressFamily.Unspecified"/> gives IPv4 and IPv6
        /// routes. A system without the IP helper (Mono off Windows) has none.
        /// </summary>
        public static IPForwardRow[] EnumIPForwardTable(AddressFamily family)
        {
            IntPtr table;
            try
            {
                IpHelperNative.Check(IpHelperNative.GetIpForwardTable2((ushort)family, out table));
            }
            catch (DllNotFoundException)
            {
                return Array.Empty<IPForwardRow>();
            }

            return Array.ConvertAll(IpHelperNative.ReadTable<IpHelperNative.MIB_IPFORWARD_ROW2>(table, 8), row => new IPForwardRow(row));
        }

        /// <summary>
        /// Reads the route with the row's keys (interface, destination and next hop) again.
        /// </summary>
        public static IPForwardRow GetIPForwardEntry([NotNull] IPForwardRow row)
        {
            Check.NotNull(row, nameof(row));
            var native = row.Native;
            IpHelperNative.Check(IpHelperNative.GetIpForwardEntry2(ref native));
            return new IPForwardRow(native);
        }

        public static void AddRoute([NotNull] IPNetworkPrefix destination, IPAddress gateway, NetworkInterfaceIndex interfaceIndex, int metric)
        {
            var row = CreateRow(destination, gateway, interfaceIndex);
            row.Metric = unchecked((uint)metric);
            IpHelperNative.Check(IpHelperNative.CreateIpForwardEntry2(ref row));
        }

        public static void DeleteRoute([NotNull] IPNetworkPrefix destination, IPAddress gateway, NetworkInterfaceIndex interfaceIndex)
        {
            var row = CreateRow(destination, gateway, interfaceIndex);
            IpHelperNative.Check(IpHelperNative.DeleteIpForwardEntry2(ref row));
        }

        /// <summary>
        /// The interface the system sends traffic for the address through.
        /// </summary>
        public static NetworkInterfaceIndex GetBestInterfaceForAddress([NotNull] IPAddress address)
        {
            Check.NotNull(address, nameof(address));
            var destination = IpHelperNative.SOCKADDR_INET.FromAddress(address);
            IpHelperNative.Check(IpHelperNative.GetBestInterfaceEx(ref destination, out var index));
            return new NetworkInterfaceIndex(index);
        }

        /// <summary>
        /// The first default gateway of the family on any interface that is up.
        /// </summary>
        public static IPAddress GetDefaultGatewayAddress(AddressFamily family)
        {
            return FindDefaultGateway(family, _ => true);
        }

        /// <summary>
        /// The first default gateway of the family on the given interface.
        /// </summary>
        public static IPAddress GetDefaultGatewayAddress(NetworkInterfaceIndex interfaceIndex, AddressFamily family)
        {
            return FindDefaultGateway(family, networkInterface => NetworkInterfaceIndexExtensions.GetIndex(networkInterface, family) == interfaceIndex);
        }

        /// <summary>
        /// Calls back on every change of the routing table until the returned handle is disposed.
        /// </summary>
        public static SafeHandle NotifyRouteChange(AddressFamily family, [NotNull] IPForwardChangeCallback callback, object context, bool initialNotification)
        {
            Check.NotNull(callback, nameof(callback));
            return MibNotificationHandle.Register(
                IpHelperNative.NotifyRouteChange2,
                family,
                (callerContext, row, type) => callback(callerContext, new IPForwardRow(Read(row)), type),
                context,
                initialNotification);
        }

        private static IPAddress FindDefaultGateway(AddressFamily family, Func<NetworkInterface, bool> match)
        {
            var gateway = NetworkInterface.GetAllNetworkInterfaces()
                .Where(networkInterface => networkInterface.OperationalStatus == OperationalStatus.Up && match(networkInterface))
                .SelectMany(networkInterface => networkInterface.GetIPProperties().GatewayAddresses)
                .Select(gatewayAddress => gatewayAddress.Address)
                .FirstOrDefault(address => address.AddressFamily == family && !address.Equals(IPAddress.Any) && !address.Equals(IPAddress.IPv6Any));

            // ERROR_NOT_FOUND, as the IP helper API reports a missing route.
            return gateway ?? throw new NetworkInformationException(IpHelperNative.ERROR_NOT_FOUND);
        }

        private static IpHelperNative.MIB_IPFORWARD_ROW2 CreateRow(IPNetworkPrefix destination, IPAddress gateway, NetworkInterfaceIndex interfaceIndex)
        {
            Check.NotNull(destination, nameof(destination));
            var row = new IpHelperNative.MIB_IPFORWARD_ROW2();
            IpHelperNative.InitializeIpForwardEntry(ref row);
            row.InterfaceIndex = interfaceIndex.Value;
            row.DestinationPrefix.Prefix = IpHelperNative.SOCKADDR_INET.FromAddress(destination.Prefix);
            row.DestinationPrefix.PrefixLength = (byte)destination.PrefixLength;
            row.NextHop = gateway != null
                ? IpHelperNative.SOCKADDR_INET.FromAddress(gateway)
                : new IpHelperNative.SOCKADDR_INET { Family = (ushort)destination.Prefix.AddressFamily };
            return row;
        }

        private static IpHelperNative.MIB_IPFORWARD_ROW2 Read(IntPtr row) =>
            row == IntPtr.Zero
                ? new IpHelperNative.MIB_IPFORWARD_ROW2()
                : (IpHelperNative.MIB_IPFORWARD_ROW2)Marshal.PtrToStructure(row, typeof(IpHelperNative.MIB_IPFORWARD_ROW2));
    }
}
