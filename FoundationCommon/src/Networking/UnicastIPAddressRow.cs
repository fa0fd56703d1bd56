using System.Globalization;
using System.Net;

namespace Foundation.Common.Networking
{
    /// <summary>
    /// One unicast address of an interface (MIB_UNICASTIPADDRESS_ROW).
    /// </summary>
    public sealed class UnicastIPAddressRow
    {
        internal UnicastIPAddressRow(IpHelperNative.MIB_UNICASTIPADDRESS_ROW row)
        {
            Native = row;
        }

        internal IpHelperNative.MIB_UNICASTIPADDRESS_ROW Native { get; }

        public NetworkInterfaceIndex InterfaceIndex => new NetworkInterfaceIndex(Native.InterfaceIndex);

        public IPAddress Address => Native.Address.ToAddress();

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "{0} on {1}", Address, InterfaceIndex);
    }
}
