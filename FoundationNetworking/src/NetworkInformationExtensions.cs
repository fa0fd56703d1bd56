/*
 * Extension helpers that classify IP addresses by family, wildcard and loopback; all but
 * IsLoopback answer false instead of throwing on null.
 */
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Foundation.Annotations;
using Foundation.Common;

namespace Foundation.Networking
{
    public static class NetworkInformationExtensions
    {
        public static bool IsAny(this UnicastIPAddressInformation addressInfo)
        {
            IPAddress? address = addressInfo?.Address;

            return Equals(address, IPAddress.Any) || Equals(address, IPAddress.IPv6Any);
        }

        public static bool IsAny(this IPAddress address)
        {
            return Equals(address, IPAddress.Any) || Equals(address, IPAddress.IPv6Any);
        }

        public static bool IsIpV4(this IPAddress? address)
        {
            // A null address makes the lifted comparison yield false rather than throw.
            return address?.AddressFamily == AddressFamily.InterNetwork;
        }

        public static bool IsIpV6(this IPAddress? address)
        {
            return address?.AddressFamily == AddressFamily.InterNetworkV6;
        }

        public static bool IsLoopback([NotNull] this IPAddress address)
        {
            // Unlike the other helpers, a null address goes to Check.NotNull rather than yielding
            // false.
            _ = Check.NotNull(address, nameof(address));

            return IPAddress.IsLoopback(address);
        }

        public static bool Match(this IPAddress? address, AddressFamily addressFamily)
        {
            return address?.AddressFamily == addressFamily;
        }
    }
}
