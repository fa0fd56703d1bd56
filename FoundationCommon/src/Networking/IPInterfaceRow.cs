using System;
using System.Globalization;
using System.Net.Sockets;

namespace Foundation.Common.Networking
{
    /// <summary>
    /// One row of the IP interface table (MIB_IPINTERFACE_ROW): the settings of one interface for
    /// one address family.
    /// </summary>
    public sealed class IPInterfaceRow
    {
        internal IPInterfaceRow(IpHelperNative.MIB_IPINTERFACE_ROW row)
        {
            Native = row;
        }

        internal IpHelperNative.MIB_IPINTERFACE_ROW Native { get; }

        public AddressFamily Family => (AddressFamily)Native.Family;

        public NetworkInterfaceIndex InterfaceIndex => new NetworkInterfaceIndex(Native.InterfaceIndex);

        /// <summary>
        /// The interface metric, added to the metric of each route through the interface.
        /// </summary>
        public int Metric => unchecked((int)Native.Metric);

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "{0} {1} metric {2}", InterfaceIndex, Family, Metric);
    }
}
