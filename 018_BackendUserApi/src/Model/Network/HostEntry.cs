/*
 * Keeps a host name with its addresses split by family into separate read-only IPv4 and IPv6
 * lists. It can be built from loose addresses or from a System.Net IPHostEntry, and both
 * constructors filter the same way.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
namespace Backend.UserApi.Model.Network
{
	public class HostEntry
	{
		private readonly string _hostName;

		private readonly ReadOnlyCollection<IPAddress> _addressListIPv4;

		private readonly ReadOnlyCollection<IPAddress> _addressListIPv6;

		public string HostName
		{
			get
			{
				return _hostName;
			}
		}
		public ReadOnlyCollection<IPAddress> AddressListIPv4
		{
			get
			{
				return _addressListIPv4;
			}
		}
		public ReadOnlyCollection<IPAddress> AddressListIPv6
		{
			get
			{
				return _addressListIPv6;
			}
		}
		public HostEntry(string hostName, params IPAddress[] addresses)
		{
			_hostName = hostName;
			// Addresses of any other family are dropped and order is kept. For example, (v4a, v6,
			// v4b) gives IPv4 [v4a, v4b] and IPv6 [v6]. Calling with no addresses gives an empty
			// params array and so empty lists. Only an explicit null array leaves both lists null.
			_addressListIPv4 = ((addresses != null) ? addresses.Where((IPAddress p) => p.AddressFamily == AddressFamily.InterNetwork).ToList<IPAddress>().AsReadOnly() : null);
			_addressListIPv6 = ((addresses != null) ? addresses.Where((IPAddress p) => p.AddressFamily == AddressFamily.InterNetworkV6).ToList<IPAddress>().AsReadOnly() : null);
		}
		public HostEntry(IPHostEntry entry)
		{
			// The entry itself must not be null. A null AddressList leaves both lists null.
			_hostName = entry.HostName;
			IPAddress[] addressList = entry.AddressList;
			_addressListIPv4 = ((addressList != null) ? (from p in addressList
				where p.AddressFamily == AddressFamily.InterNetwork
				select p).ToList<IPAddress>().AsReadOnly() : null);
			IPAddress[] addressList2 = entry.AddressList;
			_addressListIPv6 = ((addressList2 != null) ? (from p in addressList2
				where p.AddressFamily == AddressFamily.InterNetworkV6
				select p).ToList<IPAddress>().AsReadOnly() : null);
		}
	}
}
