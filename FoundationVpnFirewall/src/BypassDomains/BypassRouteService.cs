/*
 * Adds and removes single-address static routes that send a destination through the primary
 * adapter's default gateway and interface, using that adapter's metric. The nested helper caches a
 * metric and gateway per address family and refreshes them on every InfoChanged event from the
 * adapter info service. The outer class reads that cache under the helper's lock before each route
 * call. A concurrent set records destinations whose route was added, so repeated adds are skipped.
 * The cache starts empty because the constructor subscribes but does not load it, so both Add and
 * Delete return false until the first InfoChanged event arrives.
 */
using Foundation.Common.Networking;
using Foundation.Networking.Routing;
using Foundation.Vpn.Firewall.Collections;
using Foundation.Vpn.Networking;
using NLog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Net;
using Foundation.Annotations;

namespace Foundation.Vpn.Firewall.BypassDomains
{
	internal sealed class BypassRouteService : IBypassRouteService, IDisposable
	{
		private static readonly ILogger s_logger = LogManager.GetCurrentClassLogger();
		private readonly IStaticRouteService _staticRouteService;
		private readonly UnderlyingAdapterInfo _underlyingAdapter;
		/// <summary>
		/// Holds only destinations whose AddRoute succeeded. An entry is removed only when
		/// DeleteRoute succeeds.
		/// </summary>
		private readonly IPAddressConcurrentSet _bypassDestinations;

		public BypassRouteService(IStaticRouteService staticRouteService, INetworkAdapterInfoService networkAdapterInfoService)
		{
			_bypassDestinations = new IPAddressConcurrentSet();
			Check.NotNull(staticRouteService, nameof(staticRouteService));
			Check.NotNull(networkAdapterInfoService, nameof(networkAdapterInfoService));
			_staticRouteService = staticRouteService;
			_underlyingAdapter = new UnderlyingAdapterInfo(networkAdapterInfoService);
		}

		public bool AddBypassRoute(IPAddress destination)
		{
			Check.NotNull(destination, nameof(destination));
			// A known destination returns false without touching the routing table, so false can
			// mean either a duplicate or a failure.
			if (_bypassDestinations.Contains(destination))
			{
				return false;
			}

			s_logger.Trace(CultureInfo.InvariantCulture, $"BypassRoutesAndFirewallHandler.AddBypassRoute: Adding bypass route to {destination}");
			(int metric, IPAddress gateway) info;
			// Only the destination's own family is looked up. An IPv6 destination needs an IPv6
			// entry, which exists only when the OS supports IPv6 and the last refresh found its
			// gateway.
			if (_underlyingAdapter.TryGetAdapterInfo(destination.AddressFamily, out info))
			{
				var added = _staticRouteService.AddRoute(IPNetworkPrefix.CreateDirect(destination), info.gateway, _underlyingAdapter.Index, info.metric);
				if (added)
				{
					// The destination is recorded only on success, so a failed add can be retried
					// later.
					_bypassDestinations.Add(destination);
				}
				if (s_logger.IsWarnEnabled)
				{
					// This diagnostic check runs only when warnings are logged. It asks which
					// interface the system would now pick for the destination.
					var bestInterfaceForAddress = RoutingTable.GetBestInterfaceForAddress(destination);
					if (added && bestInterfaceForAddress != _underlyingAdapter.Index)
					{
						s_logger.Warn(CultureInfo.InvariantCulture, $"BypassRoutesAndFirewallHandler.AddBypassRoute: " +
							$"The route to {destination} was added over gateway {info.gateway} on interface {bestInterfaceForAddress} " +
							$"instead of underlying tunnel interface {_underlyingAdapter.Index}!");
					}
				}
				return added;
			}
			else
			{
				s_logger.Warn(CultureInfo.InvariantCulture, $"BypassRoutesAndFirewallHandler.AddBypassRoute: Unable to retrieve underlying interface info for {destination}. Do we have IPv6 connectivity?");
				return false;
			}
		}

		public bool DeleteBypassRoute(IPAddress destination)
		{
			Check.NotNull(destination, nameof(destination));
			s_logger.Trace(CultureInfo.InvariantCulture, $"BypassRoutesAndFirewallHandler.DeleteBypassRoute: Removing bypass route to {destination}");

			// The && short-circuits, so DeleteRoute is not called when the family has no cached
			// info. The gateway passed is the one cached now, not the one used when the route was
			// added. Deletion is attempted even for destinations that are not in the set.
			var result = _underlyingAdapter.TryGetAdapterInfo(destination.AddressFamily, out var info) && _staticRouteService.DeleteRoute(IPNetworkPrefix.CreateDirect(destination), info.gateway, _underlyingAdapter.Index);
			if (result)
			{
				_bypassDestinations.Remove(destination);
			}

			return result;
		}

		public void Dispose()
		{
			// Unsubscribing stops the adapter info service from invoking the cache refresh after
			// disposal.
			_underlyingAdapter.Dispose();
		}

		private sealed class UnderlyingAdapterInfo : IDisposable
		{
			private readonly INetworkAdapterInfoService _networkAdapterInfoService;
			/// <summary>
			/// Per-family metric and gateway. A missing key means the last lookup for that family
			/// threw, or no refresh has happened yet.
			/// </summary>
			private readonly Dictionary<AddressFamily, (int metric, IPAddress gateway)> _info;
			private readonly object _gate;
			private NetworkInterfaceIndex _index;

			public UnderlyingAdapterInfo(INetworkAdapterInfoService e)
			{
				_networkAdapterInfoService = e;
				_info = new Dictionary<AddressFamily, (int metric, IPAddress gateway)>();
				_gate = new object();
				_networkAdapterInfoService.InfoChanged += NetworkAdapterInfoService_InfoChanged;
			}

			public NetworkInterfaceIndex Index
			{
				get => _index;
				private set => _index = value;
			}

			public bool TryGetAdapterInfo(AddressFamily e, out (int metric, IPAddress gateway) info)
			{
				// The lock keeps readers from seeing the dictionary while UpdateInfo is rewriting
				// it.
				lock (_gate)
					return _info.TryGetValue(e, out info);
			}

			public void Dispose()
			{
				_networkAdapterInfoService.InfoChanged -= NetworkAdapterInfoService_InfoChanged;
			}

			private void NetworkAdapterInfoService_InfoChanged(object e, EventArgs _)
			{
				UpdateInfo();
			}

			private void UpdateInfo()
			{
				lock (_gate)
				{
					foreach (var addressFamily in GetAddressFamilies())
					{
						try
						{
							// Both lookups use the primary adapter index as it is at refresh time.
							// A NetworkInformationException for one family drops that family's
							// entry, so a stale gateway is not used.
							var metric = IPInterface.GetInterfaceInfo(_networkAdapterInfoService.PrimaryAdapterInterfaceIndex, addressFamily).Metric;
							var gateway = RoutingTable.GetDefaultGatewayAddress(_networkAdapterInfoService.PrimaryAdapterInterfaceIndex, addressFamily);
							_info[addressFamily] = (metric, gateway);
						}
						catch (NetworkInformationException e)
						{
							s_logger.Warn($"{addressFamily} >> {e.Message}");
							_info.Remove(addressFamily);
						}
					}
				}

				// Index is set after the lock is released, so a reader may briefly pair the new
				// metric and gateway with the previous index.
				Index = _networkAdapterInfoService.PrimaryAdapterInterfaceIndex;
			}

			/// <summary>
			/// IPv4 is always yielded and IPv6 only when the OS supports it, so without IPv6
			/// support no IPv6 entry is ever cached.
			/// </summary>
			internal static IEnumerable<AddressFamily> GetAddressFamilies()
			{
				yield return AddressFamily.InterNetwork;
				if (Socket.OSSupportsIPv6)
				{
					yield return AddressFamily.InterNetworkV6;
				}
			}
		}
	}
}
