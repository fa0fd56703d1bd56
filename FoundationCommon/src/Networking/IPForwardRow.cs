using System.Globalization;
using System.Net;

namespace Foundation.Common.Networking
{
    /// <summary>
    /// One route of the IP routing table (MIB_IPFORWARD_ROW2).
    /// </summary>
    public sealed class IPForwardRow
    {
        internal IPForwardRow(IpHelperNative.MIB_IPFORWARD_ROW2 row)
        {
            Native = row;
        }

        internal IpHelperNative.MIB_IPFORWARD_ROW2 Native { get; }

        public NetworkInterfaceIndex InterfaceIndex => new NetworkInterfaceIndex(Native.InterfaceIndex);

        /// <summary>
        /// The destination network; null in the empty row of an initial notification.
        /// </summary>
        public IPNetworkPrefix DestinationPrefix
        {
            get
            {
                var prefix = Native.DestinationPrefix.Prefix.ToAddress();
                return prefix == null ? null : new IPNetworkPrefix(prefix, Native.DestinationPrefix.PrefixLength);
            }
        }

        /// <summary>
        /// The gateway; the unspecified address of the family for an on-link route.
        /// </summary>
        public IPAddress NextHop => Native.NextHop.ToAddress();

        public int Metric => unchecked((int)Native.Metric);

        public bool Loopback => Native.Loopback != 0;

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "{0} via {1} on {2} metric {3}", DestinationPrefix, NextHop, InterfaceIndex, Metric);
    }
}
