using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Diagnostics;
using Foundation.Common.Extensions;
using Foundation.Common.Interop;
using Foundation.Common.Networking;
using Foundation.Common.Power;
using Foundation.Common.Threading;
using Foundation.Logging;
using Foundation.Networking.Routing;
using Microsoft.Extensions.Logging;

namespace Foundation.Networking
{
	/// <summary>
	/// Defines the <see cref="PrimaryNetworkInterfaceProvider" />
	/// </summary>
	internal sealed class PrimaryNetworkInterfaceProvider : IPrimaryNetworkInterfaceProvider, IDisposable, IAsyncDisposable
	{
		/// <summary>
		/// Defines the _logger
		/// </summary>
		private readonly ILogger _logger;

		/// <summary>
		/// Defines the _powerModeEvents
		/// </summary>
		private readonly IPowerModeEvents _powerModeEvents;

		/// <summary>
		/// Defines the _ipInterfaceMetrics
		/// </summary>
		private readonly ConcurrentDictionary<IPInterfaceMetricKey, int> _ipInterfaceMetrics = new ConcurrentDictionary<IPInterfaceMetricKey, int>();

		/// <summary>
		/// Defines the _routingTableInterfaceMetrics
		/// </summary>
		private readonly ConcurrentDictionary<RoutingTableInterfaceMetricKey, int> _routingTableInterfaceMetrics = new ConcurrentDictionary<RoutingTableInterfaceMetricKey, int>();

		/// <summary>
		/// Defines the _taskQueue
		/// </summary>
		private readonly ITaskQueue _taskQueue;

		/// <summary>
		/// Defines the _taskQueueToken
		/// </summary>
		private readonly ITaskQueueOwnershipToken _taskQueueToken;

		/// <summary>
		/// Defines the _primaryIPv4NetworkInterface
		/// </summary>
		private NetworkInterfaceIndex _primaryIPv4NetworkInterface;

		/// <summary>
		/// Defines the _primaryIPv4HardwareNetworkInterface
		/// </summary>
		private NetworkInterfaceIndex _primaryIPv4HardwareNetworkInterface;

		/// <summary>
		/// Defines the _primaryIPv6HardwareNetworkInterface
		/// </summary>
		private NetworkInterfaceIndex _primaryIPv6HardwareNetworkInterface;

		/// <summary>
		/// Defines the _primaryIPv6NetworkInterface
		/// </summary>
		private NetworkInterfaceIndex _primaryIPv6NetworkInterface;

		/// <summary>
		/// Defines the _isSuspended
		/// </summary>
		private bool _isSuspended;

		/// <summary>
		/// Defines the _disposed
		/// </summary>
		private int _disposed;

		/// <summary>
		/// Defines the _ipInterfaceEvents
		/// </summary>
		private readonly IPInterface.IIPInterfaceEvents _ipInterfaceEvents;

		/// <summary>
		/// Defines the _routingTableEvents
		/// </summary>
		private readonly IRoutingTableEvents _routingTableEvents;

		/// <summary>
		/// Initializes a new instance of the <see cref="PrimaryNetworkInterfaceProvider"/> class.
		/// </summary>
		/// <param name="logger">
		/// The <see cref="ILogger{PrimaryNetworkInterfaceProvider}"/>.
		/// </param>
		/// <param name="powerModeEvents">
		/// The powerModeEvents <see cref="IPowerModeEvents"/>.
		/// </param>
		/// <param name="ipInterfaceEvents">
		/// The ipInterfaceEvents <see cref="IPInterface.IIPInterfaceEvents"/>.
		/// </param>
		/// <param name="routingTableEvents">
		/// The routingTableEvents <see cref="IRoutingTableEvents"/>.
		/// </param>
		public PrimaryNetworkInterfaceProvider(
			ILogger<PrimaryNetworkInterfaceProvider> logger,
			IPowerModeEvents powerModeEvents,
			IPInterface.IIPInterfaceEvents ipInterfaceEvents,
			IRoutingTableEvents routingTableEvents)
		{
			_logger          = logger.NotNull();
			_powerModeEvents = powerModeEvents.NotNull();
			_ipInterfaceEvents = ipInterfaceEvents.NotNull();
			_routingTableEvents = routingTableEvents.NotNull();

			// The queue delivers every change event off the caller's thread, one at a time;
			// disposing the token ends it, so it must be created before any handler is attached.
			_taskQueue = Foundation.Common.Threading.TaskQueueFactory.CreateWithLogging("PrimaryNetworkInterfaceProvider", out _taskQueueToken);

			// A failed lookup is logged but not fatal; the index is used anyway and is overwritten
			// a few lines later by the metric-based detection.
			if (!NetworkExtension.TryGetPrimaryNetworkInterfaceIndex(out var primaryNetworkInterfaceIndex))
				_logger.Error("{source} - Unable to determine the primary network interface", nameof(PrimaryNetworkInterfaceProvider));

			// This early value is always replaced by the detection result below, so it only stands
			// until the tables have been read.
			_primaryIPv4NetworkInterface = primaryNetworkInterfaceIndex.GetTheLowestInterfaceInStack();

			// Handlers are attached before the tables are first read, so a change that arrives
			// during the initial enumeration still reaches the dictionaries rather than being lost
			// between the snapshot and the subscription.
			_powerModeEvents.Resumed += HandleResumed;
			_powerModeEvents.Suspended += HandleSuspended;
			_ipInterfaceEvents.RowAdded += HandleIPInterfaceAdded;
			_ipInterfaceEvents.RowChanged += HandleIPInterfaceChanged;
			_ipInterfaceEvents.RowRemoved += HandleIPInterfaceRemoved;
			_routingTableEvents.RowAdded += HandleRoutingTableRowAdded;
			_routingTableEvents.RowChanged += HandleRoutingTableRowChanged;
			_routingTableEvents.RowRemoved += HandleRoutingTableRowRemoved;

			// TryAdd keeps any row a handler already stored for the same family and interface, so
			// a newer event value wins over the snapshot taken here.
			foreach (var interfaceRow in Foundation.Common.Networking.IPInterface.EnumIPInterfaceTable(AddressFamily.Unspecified))
				_ipInterfaceMetrics.TryAdd(new IPInterfaceMetricKey(interfaceRow), interfaceRow.Metric);

			foreach (var routeRow in RoutingTable.EnumIPForwardTable(AddressFamily.Unspecified).Where(x => !x.Loopback && IsValidNextHop(x.NextHop) && IsDefaultRoute(x.DestinationPrefix)))
				_routingTableInterfaceMetrics.TryAdd(new RoutingTableInterfaceMetricKey(routeRow), routeRow.Metric);

			// Fields are set directly rather than through the properties, so no change events are
			// queued for the initial state.
			var primaryNetworkInterfaces = DetectPrimaryNetworkInterfaces();

			_primaryIPv4NetworkInterface = primaryNetworkInterfaces.IPv4;
			_primaryIPv4HardwareNetworkInterface = primaryNetworkInterfaces.HardwareIPv4;
			_primaryIPv6NetworkInterface = primaryNetworkInterfaces.IPv6;
			_primaryIPv6HardwareNetworkInterface = primaryNetworkInterfaces.HardwareIPv6;

		}

		/// <summary>
		/// The primary network interface has changed - this corresponds to the network interface
		/// with the lowest metric - and the network interface has an IPv4 address assigned.
		/// </summary>
		public event EventHandler<PrimaryNetworkInterfaceChangedEventArgs> PrimaryIPv4NetworkInterfaceChanged;

		/// <summary>
		/// The primary network interface that has a hardware layer has changed - this corresponds to the network interface
		/// with the lowest metric - and the network interface has an IPv4 address assigned.
		/// </summary>
		public event EventHandler<PrimaryNetworkInterfaceChangedEventArgs> PrimaryIPv4HardwareNetworkInterfaceChanged;

		/// <summary>
		/// The primary network interface has changed - this corresponds to the network interface
		/// with the lowest metric - and the network interface has an IPv6 address assigned.
		/// </summary>
		public event EventHandler<PrimaryNetworkInterfaceChangedEventArgs> PrimaryIPv6NetworkInterfaceChanged;

		/// <summary>
		/// The primary network interface that represents an Ethernet/Wi-Fi/Etc device has changed - this corresponds to the network interface
		/// with the lowest metric - and the network interface has an IPv6 address assigned.
		/// </summary>
		public event EventHandler<PrimaryNetworkInterfaceChangedEventArgs> PrimaryIPv6HardwareNetworkInterfaceChanged;

		/// <summary>
		/// Gets the IPInterfaceEvents
		/// </summary>
		private IPInterface.IIPInterfaceEvents IPInterfaceEvents => _ipInterfaceEvents;

		/// <summary>
		/// Gets the RoutingTableEvents
		/// </summary>
		private IRoutingTableEvents RoutingTableEvents => _routingTableEvents;

		/// <summary>
		/// Gets or sets the primary IPv4 network interfaces.
		/// </summary>
		/// <value>
		/// The primary IPv4 network interfaces.
		/// </value>
		public NetworkInterfaceIndex PrimaryIPv4NetworkInterface
		{
			get => _primaryIPv4NetworkInterface;
			private set
			{
				// Equal values return early, so subscribers only see real transitions and repeated
				// detections with the same outcome stay silent.
				if (_primaryIPv4NetworkInterface == value)
					return;

				var oldValue = _primaryIPv4NetworkInterface;
				_primaryIPv4NetworkInterface = value;

				_logger.Trace("{eventName} - Primary network interface has changed to {primaryNetworkInterfaceIndex}.", nameof(PrimaryIPv4NetworkInterfaceChanged), value);

				// The event arguments capture the old value, the new value and the suspended flag
				// at the moment of change, not when the queued task runs.
				_taskQueue.WithOperationName(nameof(PrimaryIPv4NetworkInterfaceChanged)).EnqueueSafe(() => TaskServices.SafeInvokeAsync(
						PrimaryIPv4NetworkInterfaceChanged,
						this,
						new PrimaryNetworkInterfaceChangedEventArgs(oldValue, value, _isSuspended))
				);

			}
		}

		/// <summary>
		/// Gets or sets the primary IPv4 network interface that has a hardware layer.
		/// </summary>
		/// <value>
		/// The primary IPv4 hardware network interfaces.
		/// </value>
		public NetworkInterfaceIndex PrimaryIPv4HardwareNetworkInterface
		{
			get => _primaryIPv4HardwareNetworkInterface;
			private set
			{
				if (_primaryIPv4HardwareNetworkInterface == value)
					return;

				var oldValue = _primaryIPv4HardwareNetworkInterface;
				_primaryIPv4HardwareNetworkInterface = value;

				_logger.Trace("{eventName} - Primary network interface has changed to {primaryNetworkInterfaceIndex}.", nameof(PrimaryIPv4HardwareNetworkInterfaceChanged), value);

				_taskQueue.WithOperationName(nameof(PrimaryIPv4HardwareNetworkInterfaceChanged)).EnqueueSafe(() => TaskServices.SafeInvokeAsync(
						PrimaryIPv4HardwareNetworkInterfaceChanged,
						this,
						new PrimaryNetworkInterfaceChangedEventArgs(oldValue, value, _isSuspended))
				);

			}
		}

		/// <summary>
		/// Gets or sets the primary IPv6 network interfaces.
		/// </summary>
		/// <value>
		/// The primary IPv6 network interfaces.
		/// </value>
		public NetworkInterfaceIndex PrimaryIPv6NetworkInterface
		{
			get => _primaryIPv6NetworkInterface;
			private set
			{
				if (_primaryIPv6NetworkInterface == value)
					return;

				var oldValue = _primaryIPv6NetworkInterface;
				_primaryIPv6NetworkInterface = value;

				_logger.Trace("{eventName} - Primary network interface has changed to {primaryNetworkInterfaceIndex}.", nameof(PrimaryIPv6NetworkInterfaceChanged), value);

				_taskQueue.WithOperationName(nameof(PrimaryIPv6NetworkInterfaceChanged)).EnqueueSafe(() => TaskServices.SafeInvokeAsync(
						PrimaryIPv6NetworkInterfaceChanged,
						this,
						new PrimaryNetworkInterfaceChangedEventArgs(oldValue, value, _isSuspended))
				);

			}
		}

		/// <summary>
		/// Gets or sets the primary IPv6 network interface that has a hardware layer.
		/// </summary>
		/// <value>
		/// The primary IPv6 network hardware interfaces.
		/// </value>
		public NetworkInterfaceIndex PrimaryIPv6HardwareNetworkInterface
		{
			get => _primaryIPv6HardwareNetworkInterface;
			private set
			{
				if (_primaryIPv6HardwareNetworkInterface == value)
					return;

				var oldValue = _primaryIPv6HardwareNetworkInterface;
				_primaryIPv6HardwareNetworkInterface = value;

				_logger.Trace("{eventName} - Primary network interface has changed to {primaryNetworkInterfaceIndex}.", nameof(PrimaryIPv6HardwareNetworkInterfaceChanged), value);

				_taskQueue.WithOperationName(nameof(PrimaryIPv6HardwareNetworkInterfaceChanged)).EnqueueSafe(() => TaskServices.SafeInvokeAsync(
						PrimaryIPv6HardwareNetworkInterfaceChanged,
						this,
						new PrimaryNetworkInterfaceChangedEventArgs(oldValue, value, _isSuspended))
				);

			}
		}

		/// <summary>
		/// The Dispose
		/// </summary>
		public void Dispose()
		{
			// Exchange makes disposal run once even when Dispose and DisposeAsync race; any later
			// call returns at once.
			if (Interlocked.Exchange(ref _disposed, 1) != 0)
				return;

			// Handlers are detached before the queue is closed, so no new change can be enqueued
			// onto a queue that is being shut down.
			DoUnmanagedDispose();

			_taskQueueToken.Dispose();
		}

		/// <summary>
		/// The DisposeAsync
		/// </summary>
		/// <returns>
		/// The <see cref="ValueTask"/>.
		/// </returns>
		public async ValueTask DisposeAsync()
		{
			if (Interlocked.Exchange(ref _disposed, 1) != 0)
				return;

			DoUnmanagedDispose();
			await _taskQueueToken.DisposeAsync().ConfigureAwait(false);
		}

		/// <summary>
		/// The IsValidNextHop
		/// </summary>
		/// <param name="e">
		/// The <see cref="IPAddress"/>.
		/// </param>
		/// <returns>
		/// The <see cref="bool"/>.
		/// </returns>
		private static bool IsValidNextHop(IPAddress e)
		{
			// A null next hop, or the unspecified address of either family, marks an on-link route
			// with no gateway; such routes are not treated as a way out of the host.
			return e != null && ((e.AddressFamily == AddressFamily.InterNetwork && !Equals(e, IPAddress.Any)) || (e.AddressFamily == AddressFamily.InterNetworkV6 && !Equals(e, IPAddress.IPv6Any)));
		}

		/// <summary>
		/// The IsDefaultRoute
		/// </summary>
		/// <param name="e">
		/// The <see cref="IPNetworkPrefix"/>.
		/// </param>
		/// <returns>
		/// The <see cref="bool"/>.
		/// </returns>
		private static bool IsDefaultRoute(IPNetworkPrefix e)
		{
			return (e.Prefix.AddressFamily == AddressFamily.InterNetwork && Equals(e.Prefix, IPAddress.Any)) || (e.Prefix.AddressFamily == AddressFamily.InterNetworkV6 && Equals(e.Prefix, IPAddress.IPv6Any));
		}

		/// <summary>
		/// The DoUnmanagedDispose
		/// </summary>
		private void DoUnmanagedDispose()
		{
			_powerModeEvents.Resumed -= HandleResumed;
			_powerModeEvents.Suspended -= HandleSuspended;
			_ipInterfaceEvents.RowAdded -= HandleIPInterfaceAdded;
			_ipInterfaceEvents.RowChanged -= HandleIPInterfaceChanged;
			_ipInterfaceEvents.RowRemoved -= HandleIPInterfaceRemoved;
			_routingTableEvents.RowAdded -= HandleRoutingTableRowAdded;
			_routingTableEvents.RowChanged -= HandleRoutingTableRowChanged;
			_routingTableEvents.RowRemoved -= HandleRoutingTableRowRemoved;
		}

		/// <summary>
		/// The UpdatePrimaryNetworkInterfaces
		/// </summary>
		private void UpdatePrimaryNetworkInterfaces()
		{
			try
			{
				// Every table event reruns the full detection; it reads only the two dictionaries
				// plus live interface state, so the cost grows with the number of default routes.
				var primaryNetworkInterfaces = DetectPrimaryNetworkInterfaces();

				// The four setters run in this order, so IPv4 change events are queued before IPv6
				// ones from the same update.
				PrimaryIPv4NetworkInterface = primaryNetworkInterfaces.IPv4;
				PrimaryIPv4HardwareNetworkInterface = primaryNetworkInterfaces.HardwareIPv4;
				PrimaryIPv6NetworkInterface = primaryNetworkInterfaces.IPv6;
				PrimaryIPv6HardwareNetworkInterface = primaryNetworkInterfaces.HardwareIPv6;
			}
			catch (NetworkInformationException ex) when ((Win32Error)ex.NativeErrorCode == Win32Error.ERROR_NO_DATA)
			{
				_logger.Debug(ex, "Attempted to update primary network interfaces, but they don't exist any more.");
			}
			catch (Exception ex)
			{
				_logger.Error(ex, "{method} - Attempted to update primary network interfaces, but received unexpected exception.", nameof(UpdatePrimaryNetworkInterfaces));
				ExceptionPolicy.ReportException(ex);
			}
		}

		/// <summary>
		/// The DetectPrimaryNetworkInterfaces
		/// </summary>
		/// <returns>
		/// The <see cref="PrimaryNetworkInterfaces"/>.
		/// </returns>
		private PrimaryNetworkInterfaces DetectPrimaryNetworkInterfaces()
		{
			_logger.Trace("{method} - Detecting primary network interfaces", nameof(DetectPrimaryNetworkInterfaces));

			// Each candidate pairs the family and interface with an effective metric equal to
			// interface metric plus route metric; for example, interface metric 25 with route
			// metric 10 gives 35.
			var candidates = new List<(IPInterfaceMetricKey, int)>();

			foreach (var (key, metric) in _routingTableInterfaceMetrics)
			{
				// A route whose interface has no metric entry for that family, or whose interface
				// is not up, is skipped, so it can never win.
				if (!_ipInterfaceMetrics.TryGetValue(key.ToIPInterfaceMetricKey(), out var baseMetric) || !key.InterfaceIndex.IsUp())
					continue;

				// The family comes from the next hop, so an IPv4 gateway files the route under
				// IPv4 even when the interface also carries IPv6.
				candidates.Add((key.ToIPInterfaceMetricKey(), baseMetric + metric));
			}

			// Ipv4 - non-hardware, may be a tunnel
			var ipv4 = candidates
				.Where(x => x.Item1.AddressFamily == AddressFamily.InterNetwork)
				.OrderBy(x => x.Item2)
				.Select(x => x.Item1.InterfaceIndex)
				.Distinct()
				.ToArray();

			// Ipv6 - non-hardware, may be a tunnel
			var ipv6 = candidates
				.Where(x => x.Item1.AddressFamily == AddressFamily.InterNetworkV6)
				.OrderBy(x => x.Item2)
				.Select(x => x.Item1.InterfaceIndex)
				.Distinct()
				.ToArray();

			// Each result stays Unknown when no candidate exists for that family, and each
			// hardware result also stays Unknown when every candidate is a tunnel.
			var pnic4 = NetworkInterfaceIndex.Unknown;
			var pnic4Hw = NetworkInterfaceIndex.Unknown;
			var pnic6 = NetworkInterfaceIndex.Unknown;
			var pnic6Hw = NetworkInterfaceIndex.Unknown;

			if (ipv4.Length > 0)
			{
				// The overall primary is the lowest metric interface even when it is a tunnel; the
				// hardware primary is the first non-tunnel in the same ranked order.
				pnic4 = ipv4[0];
				foreach (var candidate in ipv4)
				{
					try
					{
						// If the tunnel check throws, the candidate is skipped and the next one in
						// rank order is tried.
						if (candidate.IsTunnel())
							continue;

						pnic4Hw = candidate;
						break;
					}
					catch (NetworkInformationException)
					{
						// candidate was removed as a result of a race condition
					}
				}
			}

			if (ipv6.Length > 0)
			{
				// This follows the same ranking rule as IPv4, applied to the IPv6 candidates.
				pnic6 = ipv6[0];
				foreach (var candidate in ipv6)
				{
					try
					{
						if (candidate.IsTunnel())
							continue;

						pnic6Hw = candidate;
						break;
					}
					catch (NetworkInformationException)
					{
						// candidate was removed as a result of a race condition
					}
				}
			}

			return new PrimaryNetworkInterfaces(pnic4, pnic4Hw, pnic6, pnic6Hw);
		}

		/// <summary>
		/// The HandleResumed
		/// </summary>
		/// <param name="sender">
		/// The sender <see cref="object"/>.
		/// </param>
		/// <param name="e">
		/// The e <see cref="EventArgs"/>.
		/// </param>
		private void HandleResumed(object sender, EventArgs e)
		{
			_logger.Trace("Resumed");
			// The flag only marks later change events; resume does not itself trigger a new
			// detection.
			_isSuspended = false;
		}

		/// <summary>
		/// The HandleSuspended
		/// </summary>
		/// <param name="sender">
		/// The sender <see cref="object"/>.
		/// </param>
		/// <param name="e">
		/// The e <see cref="EventArgs"/>.
		/// </param>
		private void HandleSuspended(object sender, EventArgs e)
		{
			_logger.Trace("Suspended");
			_isSuspended = true;
		}

		/// <summary>
		/// The HandleIPInterfaceAdded
		/// </summary>
		/// <param name="sender">
		/// The sender <see cref="object"/>.
		/// </param>
		/// <param name="e">
		/// The e <see cref="ValueEventArgs{IPInterfaceRow}"/>.
		/// </param>
		private void HandleIPInterfaceAdded(object sender, ValueEventArgs<IPInterfaceRow> e)
		{
			_logger.Trace("{method} - {interfaceIndexName}={interfaceIndex}, {metricName}={metric}", nameof(HandleIPInterfaceAdded), nameof(IPInterfaceRow.InterfaceIndex), e.Value.InterfaceIndex, nameof(IPInterfaceRow.Metric), e.Value.Metric);

			// An added row replaces any metric already held for the same family and interface.
			_ipInterfaceMetrics.AddOrUpdate(new IPInterfaceMetricKey(e.Value), e.Value.Metric, (_, __) => e.Value.Metric);

			UpdatePrimaryNetworkInterfaces();
		}

		/// <summary>
		/// The HandleIPInterfaceRemoved
		/// </summary>
		/// <param name="sender">
		/// The sender <see cref="object"/>.
		/// </param>
		/// <param name="e">
		/// The e <see cref="ValueEventArgs{IPInterfaceRow}"/>.
		/// </param>
		private void HandleIPInterfaceRemoved(object sender, ValueEventArgs<IPInterfaceRow> e)
		{
			_logger.Trace("{method} - {interfaceIndexName}={interfaceIndex}, {metricName}={metric}", nameof(HandleIPInterfaceRemoved), nameof(IPInterfaceRow.InterfaceIndex), e.Value.InterfaceIndex, nameof(IPInterfaceRow.Metric), e.Value.Metric);

			_ipInterfaceMetrics.TryRemove(new IPInterfaceMetricKey(e.Value), out _);

			UpdatePrimaryNetworkInterfaces();
		}

		/// <summary>
		/// The HandleIPInterfaceChanged
		/// </summary>
		/// <param name="sender">
		/// The sender <see cref="object"/>.
		/// </param>
		/// <param name="e">
		/// The e <see cref="ValueEventArgs{IPInterfaceRow}"/>.
		/// </param>
		private void HandleIPInterfaceChanged(object sender, ValueEventArgs<IPInterfaceRow> e)
		{
			_logger.Trace("{method} - {interfaceIndexName}={interfaceIndex}, {metricName}={metric}", nameof(HandleIPInterfaceChanged), nameof(IPInterfaceRow.InterfaceIndex), e.Value.InterfaceIndex, nameof(IPInterfaceRow.Metric), e.Value.Metric);

			var key = new IPInterfaceMetricKey(e.Value);
			var metric = e.Value.Metric;

			// If metric is zero, the ip stack isn't ready for this routing table row indication.
			// We should get another one called to our ip interface events delegate so we
			// won't be left hanging when we ignore this routing table row.
			if (metric == 0)
			{
				_logger.Info("{method} - Ignoring changed event because metric is zero.", nameof(HandleIPInterfaceChanged));
				return;
			}

			// This is a compare-and-swap retry: it repeats while another thread changes the value
			// between the read and the update, and gives up if the key was removed. It never adds
			// a key, so a change for an unknown row is ignored.
			while (true)
			{
				if (_ipInterfaceMetrics.TryGetValue(key, out var oldMetric) && _ipInterfaceMetrics.TryUpdate(key, metric, oldMetric))
					break;

				if (!_ipInterfaceMetrics.ContainsKey(key))
					break;
			}

			UpdatePrimaryNetworkInterfaces();
		}

		/// <summary>
		/// The HandleRoutingTableRowAdded
		/// </summary>
		/// <param name="sender">
		/// The sender <see cref="object"/>.
		/// </param>
		/// <param name="e">
		/// The e <see cref="ValueEventArgs{IPForwardRow}"/>.
		/// </param>
		private void HandleRoutingTableRowAdded(object sender, ValueEventArgs<IPForwardRow> e)
		{
			_logger.Trace("{method} {interfaceIndex} {destinationPrefix}/{prefixLength} {nextHop} {metric}", nameof(HandleRoutingTableRowAdded), e.Value.InterfaceIndex, e.Value.DestinationPrefix.Prefix, e.Value.DestinationPrefix.PrefixLength, e.Value.NextHop, e.Value.Metric);

			// Duplicate keys keep the lower metric; the same filter as the constructor applies, so
			// rows that are not default routes still trigger detection but are not stored.
			if (!e.Value.Loopback && IsDefaultRoute(e.Value.DestinationPrefix) && IsValidNextHop(e.Value.NextHop))
				_routingTableInterfaceMetrics.AddOrUpdate(new RoutingTableInterfaceMetricKey(e.Value), e.Value.Metric, (_, value) => Math.Min(e.Value.Metric, value));

			UpdatePrimaryNetworkInterfaces();
		}

		/// <summary>
		/// The HandleRoutingTableRowRemoved
		/// </summary>
		/// <param name="sender">
		/// The sender <see cref="object"/>.
		/// </param>
		/// <param name="e">
		/// The e <see cref="ValueEventArgs{IPForwardRow}"/>.
		/// </param>
		private void HandleRoutingTableRowRemoved(object sender, ValueEventArgs<IPForwardRow> e)
		{
			_logger.Trace("{method} {interfaceIndex} {destinationPrefix}/{prefixLength} {nextHop} {metric}", nameof(HandleRoutingTableRowRemoved), e.Value.InterfaceIndex, e.Value.DestinationPrefix.Prefix, e.Value.DestinationPrefix.PrefixLength, e.Value.NextHop, e.Value.Metric);

			// Removal uses the full key, meaning interface, prefix and next hop, so only that
			// exact route disappears.
			_routingTableInterfaceMetrics.TryRemove(new RoutingTableInterfaceMetricKey(e.Value), out _);

			UpdatePrimaryNetworkInterfaces();

		}

		/// <summary>
		/// The HandleRoutingTableRowChanged
		/// </summary>
		/// <param name="sender">
		/// The sender <see cref="object"/>.
		/// </param>
		/// <param name="e">
		/// The e <see cref="ValueEventArgs{IPForwardRow}"/>.
		/// </param>
		private void HandleRoutingTableRowChanged(object sender, ValueEventArgs<IPForwardRow> e)
		{
			_logger.Trace("{method} {interfaceIndex} {destinationPrefix}/{prefixLength} {nextHop} {metric}", nameof(HandleRoutingTableRowChanged), e.Value.InterfaceIndex, e.Value.DestinationPrefix.Prefix, e.Value.DestinationPrefix.PrefixLength, e.Value.NextHop, e.Value.Metric);

			var key    = new RoutingTableInterfaceMetricKey(e.Value);
			var metric = e.Value.Metric;

			while (true)
			{
				// As with interface changes, this only updates a route that is already tracked; a
				// changed row for an untracked route is not added.
				if (_routingTableInterfaceMetrics.TryGetValue(key, out var oldMetric) && _routingTableInterfaceMetrics.TryUpdate(key, metric, oldMetric))
					break;

				if (!_routingTableInterfaceMetrics.ContainsKey(key))
					break;
			}

			UpdatePrimaryNetworkInterfaces();
		}

		/// <summary>
		/// Defines the <see cref="IPInterfaceMetricKey" />
		/// </summary>
		private readonly struct IPInterfaceMetricKey : IEquatable<IPInterfaceMetricKey>
		{
			/// <summary>
			/// Defines the _addressFamily
			/// </summary>
			private readonly AddressFamily _addressFamily;

			/// <summary>
			/// Defines the _ifIndex
			/// </summary>
			private readonly NetworkInterfaceIndex _ifIndex;

			/// <summary>
			/// Initializes a new instance of the <see cref="IPInterfaceMetricKey"/> struct.
			/// </summary>
			/// <param name="e">
			/// The e <see cref="IPInterfaceRow"/>.
			/// </param>
			internal IPInterfaceMetricKey(IPInterfaceRow e)
			{
				// The key is the address family plus the interface index, so one interface has a
				// separate metric for IPv4 and for IPv6.
				_addressFamily = e.Family;
				_ifIndex       = e.InterfaceIndex;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="IPInterfaceMetricKey"/> struct.
			/// </summary>
			/// <param name="e">
			/// The e <see cref="AddressFamily"/>.
			/// </param>
			/// <param name="i">
			/// The i <see cref="NetworkInterfaceIndex"/>.
			/// </param>
			internal IPInterfaceMetricKey(AddressFamily e, NetworkInterfaceIndex i)
			{
				_addressFamily = e;
				_ifIndex       = i;
			}

			/// <summary>
			/// Gets the AddressFamily
			/// </summary>
			internal AddressFamily AddressFamily => _addressFamily;

			/// <summary>
			/// Gets the InterfaceIndex
			/// </summary>
			internal NetworkInterfaceIndex InterfaceIndex => _ifIndex;

			/// <summary>
			/// The Equals
			/// </summary>
			/// <param name="e">
			/// The e <see cref="IPInterfaceMetricKey"/>.
			/// </param>
			/// <returns>
			/// The <see cref="bool"/>.
			/// </returns>
			public bool Equals(IPInterfaceMetricKey e)
			{
				return AddressFamily == e.AddressFamily && InterfaceIndex.Equals(e.InterfaceIndex);
			}

			/// <summary>
			/// The ==
			/// </summary>
			/// <param name="e">
			/// The e <see cref="IPInterfaceMetricKey"/>.
			/// </param>
			/// <param name="i">
			/// The i <see cref="IPInterfaceMetricKey"/>.
			/// </param>
			/// <returns>
			/// The <see cref="bool"/>.
			/// </returns>
			public static bool operator ==(IPInterfaceMetricKey e, IPInterfaceMetricKey i)
			{
				return e.Equals(i);
			}

			/// <summary>
			/// The !=
			/// </summary>
			/// <param name="e">
			/// The e <see cref="IPInterfaceMetricKey"/>.
			/// </param>
			/// <param name="i">
			/// The i <see cref="IPInterfaceMetricKey"/>.
			/// </param>
			/// <returns>
			/// The <see cref="bool"/>.
			/// </returns>
			public static bool operator !=(IPInterfaceMetricKey e, IPInterfaceMetricKey i)
			{
				return !e.Equals(i);
			}

			/// <summary>
			/// The Equals
			/// </summary>
			/// <param name="e">
			/// The e <see cref="object"/>.
			/// </param>
			/// <returns>
			/// The <see cref="bool"/>.
			/// </returns>
			public override bool Equals(object e)
			{
				if (e is IPInterfaceMetricKey i)
					return Equals(i);

				return false;
			}

			/// <summary>
			/// The GetHashCode
			/// </summary>
			/// <returns>
			/// The <see cref="int"/>.
			/// </returns>
			public override int GetHashCode()
			{
				return ((int)AddressFamily * 397) ^ InterfaceIndex.GetHashCode();
			}
		}
		/// <summary>
		/// Defines the <see cref="RoutingTableInterfaceMetricKey" />
		/// </summary>
		private readonly struct RoutingTableInterfaceMetricKey : IEquatable<RoutingTableInterfaceMetricKey>
		{
			/// <summary>
			/// Defines the _ifIndex
			/// </summary>
			private readonly NetworkInterfaceIndex _ifIndex;

			/// <summary>
			/// Defines the _destinationPrefix
			/// </summary>
			private readonly IPNetworkPrefix _destinationPrefix;

			/// <summary>
			/// Defines the _nextHop
			/// </summary>
			private readonly IPAddress _nextHop;

			/// <summary>
			/// Initializes a new instance of the <see cref="RoutingTableInterfaceMetricKey"/> struct.
			/// </summary>
			/// <param name="e">
			/// The e <see cref="IPForwardRow"/>.
			/// </param>
			internal RoutingTableInterfaceMetricKey(IPForwardRow e)
			{
				_ifIndex = e.InterfaceIndex;
				_destinationPrefix = e.DestinationPrefix;
				_nextHop = e.NextHop;
			}

			/// <summary>
			/// Gets the InterfaceIndex
			/// </summary>
			internal NetworkInterfaceIndex InterfaceIndex => _ifIndex;

			/// <summary>
			/// Gets the DestinationPrefix
			/// </summary>
			internal IPNetworkPrefix DestinationPrefix => _destinationPrefix;

			/// <summary>
			/// Gets the NextHop
			/// </summary>
			internal IPAddress NextHop => _nextHop;

			/// <summary>
			/// The Equals
			/// </summary>
			/// <param name="e">
			/// The e <see cref="RoutingTableInterfaceMetricKey"/>.
			/// </param>
			/// <returns>
			/// The <see cref="bool"/>.
			/// </returns>
			public bool Equals(RoutingTableInterfaceMetricKey e)
			{
				// Static Equals handles a null next hop, which keeps comparison consistent with
				// the null check in GetHashCode.
				return InterfaceIndex == e.InterfaceIndex && Equals(DestinationPrefix, e.DestinationPrefix) && Equals(NextHop, e.NextHop);
			}

			/// <summary>
			/// The ==
			/// </summary>
			/// <param name="e">
			/// The e <see cref="RoutingTableInterfaceMetricKey"/>.
			/// </param>
			/// <param name="i">
			/// The i <see cref="RoutingTableInterfaceMetricKey"/>.
			/// </param>
			/// <returns>
			/// The <see cref="bool"/>.
			/// </returns>
			public static bool operator ==(RoutingTableInterfaceMetricKey e, RoutingTableInterfaceMetricKey i)
			{
				return e.Equals(i);
			}

			/// <summary>
			/// The !=
			/// </summary>
			/// <param name="e">
			/// The e <see cref="RoutingTableInterfaceMetricKey"/>.
			/// </param>
			/// <param name="i">
			/// The i <see cref="RoutingTableInterfaceMetricKey"/>.
			/// </param>
			/// <returns>
			/// The <see cref="bool"/>.
			/// </returns>
			public static bool operator !=(RoutingTableInterfaceMetricKey e, RoutingTableInterfaceMetricKey i)
			{
				return !e.Equals(i);
			}

			/// <summary>
			/// The Equals
			/// </summary>
			/// <param name="e">
			/// The e <see cref="object"/>.
			/// </param>
			/// <returns>
			/// The <see cref="bool"/>.
			/// </returns>
			public override bool Equals(object e)
			{
				if (e is RoutingTableInterfaceMetricKey i)
					return Equals(i);

				return false;
			}

			/// <summary>
			/// The GetHashCode
			/// </summary>
			/// <returns>
			/// The <see cref="int"/>.
			/// </returns>
			public override int GetHashCode()
			{
				return (((InterfaceIndex.GetHashCode() * 397) ^ DestinationPrefix.GetHashCode()) * 397) ^ (NextHop != null ? NextHop.GetHashCode() : 0);
			}

			/// <summary>
			/// The ToIPInterfaceMetricKey
			/// </summary>
			/// <returns>
			/// The <see cref="IPInterfaceMetricKey"/>.
			/// </returns>
			public IPInterfaceMetricKey ToIPInterfaceMetricKey()
			{
				// This reads NextHop.AddressFamily and so requires a non-null next hop; only keys
				// that passed IsValidNextHop are stored, which guarantees it.
				return new IPInterfaceMetricKey(NextHop.AddressFamily, InterfaceIndex);
			}
		}
		/// <summary>
		/// Defines the <see cref="PrimaryNetworkInterfaces" />
		/// </summary>
		private readonly struct PrimaryNetworkInterfaces
		{
			/// <summary>
			/// Defines the _primaryV4Index
			/// </summary>
			private readonly NetworkInterfaceIndex _primaryV4Index;

			/// <summary>
			/// Defines the _primaryV4HqIndex
			/// </summary>
			private readonly NetworkInterfaceIndex _primaryV4HqIndex;

			/// <summary>
			/// Defines the _primaryV6Index
			/// </summary>
			private readonly NetworkInterfaceIndex _primaryV6Index;

			/// <summary>
			/// Defines the _primaryV6HqIndex
			/// </summary>
			private readonly NetworkInterfaceIndex _primaryV6HqIndex;

			/// <summary>
			/// Initializes a new instance of the <see cref="PrimaryNetworkInterfaces"/> struct.
			/// </summary>
			/// <param name="e">
			/// The e <see cref="NetworkInterfaceIndex"/>.
			/// </param>
			/// <param name="i">
			/// The i <see cref="NetworkInterfaceIndex"/>.
			/// </param>
			/// <param name="o">
			/// The o <see cref="NetworkInterfaceIndex"/>.
			/// </param>
			/// <param name="x">
			/// The x <see cref="NetworkInterfaceIndex"/>.
			/// </param>
			internal PrimaryNetworkInterfaces(NetworkInterfaceIndex e, NetworkInterfaceIndex i, NetworkInterfaceIndex o, NetworkInterfaceIndex x)
			{
				// The argument order is IPv4, IPv4 hardware, IPv6, IPv6 hardware; swapping
				// arguments silently mixes up the four events.
				_primaryV4Index   = e;
				_primaryV4HqIndex = i;
				_primaryV6Index   = o;
				_primaryV6HqIndex = x;
			}

			/// <summary>
			/// Gets the IPv4
			/// </summary>
			internal NetworkInterfaceIndex IPv4 => _primaryV4Index;

			/// <summary>
			/// Gets the HardwareIPv4
			/// </summary>
			internal NetworkInterfaceIndex HardwareIPv4 => _primaryV4HqIndex;

			/// <summary>
			/// Gets the IPv6
			/// </summary>
			internal NetworkInterfaceIndex IPv6 => _primaryV6Index;

			/// <summary>
			/// Gets the HardwareIPv6
			/// </summary>
			internal NetworkInterfaceIndex HardwareIPv6 => _primaryV6HqIndex;
		}
	}
}
