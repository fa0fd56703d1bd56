/*
 * Grants and revokes firewall permissions for a Hydra VPN tunnel, and exposes the connection's
 * details. Both rule producers follow the same pattern. On construction they obtain disposable
 * permit rules for a process image and the tunnel adapter, then subscribe to socket created and
 * closed events. Each new socket is permitted and tracked, and each closed one is forbidden. On
 * Dispose they unsubscribe, dispose their rules and forbid every socket still tracked.
 * HydraPartnerConnection attaches a cleanup action to a partner connection, and
 * HydraPartnerConnectionInfo captures attempt, session and server details and keeps the latest
 * traffic counters.
 */
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Networking;
using Foundation.ExtProc.Hydra;
using Foundation.Vpn.Partner;

using NLog;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Foundation.Vpn.Hydra
{
	internal sealed class HydraFirewallRuleProducer : IDisposable
	{
		private readonly MelraDor _host;
		private readonly IHydraConsumeFirewallRules _firewallRules;
		private readonly List<IDisposable> _rules;
		/// <summary>
		/// Sockets that have been permitted and not yet closed. Guarded by _syncRoot because the
		/// two handlers and Dispose all read or change it.
		/// </summary>
		private readonly HashSet<SocketInfo> _sockets;
		private readonly object _syncRoot;

		public HydraFirewallRuleProducer(MelraDor host, NetworkDeviceInfo networkDevice, IHydraConsumeFirewallRules firewallRules)
		{
			Check.NotNull(host, nameof(host));
			Check.NotNull(firewallRules, nameof(firewallRules));

			_host = host;
			_firewallRules = firewallRules;
			_rules = new List<IDisposable>();
			_sockets = new HashSet<SocketInfo>();
			_syncRoot = new object();

			_host.SocketCreated += OnSocketCreated;
			_host.SocketClosed += OnSocketClosed;

			// The adapter rule is added only when the device reports a virtual adapter index. The
			// process rule for the host image is added in every case.
			if (networkDevice.VirtualAdapterIndex.HasValue)
			{
				_rules.Add(_firewallRules.PermitNetworkAdapter((NetworkInterfaceIndex)networkDevice.VirtualAdapterIndex.Value));
			}

			_rules.Add(_firewallRules.PermitProcess(host.FullImageName));
		}

		public void Dispose()
		{
			// Handlers are detached first so that later socket events no longer change _sockets
			// while the remaining sockets are forbidden below.
			_host.SocketCreated -= OnSocketCreated;
			_host.SocketClosed -= OnSocketClosed;

			_rules.ForEach(disposable => disposable.Dispose());

			IEnumerable<SocketInfo> openSockets;

			lock (_syncRoot)
			{
				// The set is copied under the lock because the loop calls OnSocketClosed, which
				// takes the same lock and removes from _sockets. Enumerating the live set while it
				// is modified would throw.
				openSockets = _sockets.ToArray();
			}

			foreach (SocketInfo socketInfo in openSockets)
			{
				OnSocketClosed(this, new ValueEventArgs<SocketInfo>(socketInfo));
			}
		}

		private void OnSocketCreated(object sender, ValueEventArgs<SocketInfo> a)
		{
			lock (_syncRoot)
			{
				_sockets.Add(a.Value);
			}

			// The firewall call runs outside the lock, so the lock guards only the set. A
			// duplicate socket still leaves one entry in the set, but PermitSocket is called
			// again.
			_firewallRules.PermitSocket(a.Value);
		}

		private void OnSocketClosed(object sender, ValueEventArgs<SocketInfo> a)
		{
			lock (_syncRoot)
			{
				_sockets.Remove(a.Value);
			}

			_firewallRules.ForbidSocket(a.Value);
		}
	}

	internal sealed class HydraPartnerConnection : PartnerConnection
	{
		private readonly Action _cleanupAction;
		private bool _disposed;
		private readonly IVpnConnectionInfo _info;
		private readonly ILogger _logger;

		internal HydraPartnerConnection(UnifiedSDK.Tunnel.Model.Tunnel.ITunnelProvider tunnelProvider, UnifiedSDK.Tunnel.Model.Tunnel.ITunnelNotifications notifications, IVpnConnectionAttemptInfo connectionAttemptInfo, INetworkInterfaceConfigurationSuggestion configurationSuggestion, UnifiedSDK.Tunnel.Model.Tunnel.Hydra.HydraSessionInfo sessionInfo, Action cleanupAction)
			:base(tunnelProvider, notifications)
		{
			_logger = LogManager.GetCurrentClassLogger();

			Check.NotNull(cleanupAction, nameof(cleanupAction));

			_cleanupAction = cleanupAction;
			_info = new HydraPartnerConnectionInfo(tunnelProvider, notifications, connectionAttemptInfo, configurationSuggestion, sessionInfo);
		}

		public override IVpnConnectionInfo Info => _info;

		protected override ILogger Logger => _logger;

		public override Task DisconnectAsync(Reason reason)
		{
			try
			{
				// The cleanup runs before the base disconnect starts. An exception thrown by the
				// cleanup or by the synchronous part of base.DisconnectAsync is wrapped in
				// VpnException. A fault inside the returned task passes through unwrapped.
				_cleanupAction();

				return base.DisconnectAsync(reason);
			}
			catch (Exception exception)
			{
				throw new VpnException(exception.Message, exception);
			}
		}

		protected override void Dispose(bool disposing)
		{
			// _disposed makes Dispose run the cleanup at most once, and only when disposing is
			// true. base.Dispose is still called on every call. DisconnectAsync runs the cleanup
			// independently of this flag.
			if (!_disposed)
			{
				if (disposing)
				{
					_cleanupAction();
				}

				_disposed = true;
			}

			base.Dispose(disposing);
		}
	}

	internal class HydraPartnerConnectionInfo : IVpnConnectionInfo, IDisposable
	{
		private readonly UnifiedSDK.Tunnel.Model.Tunnel.ITunnelProvider _tunnelProvider;
		private UnifiedSDK.Tunnel.Model.Tunnel.ITunnelNotifications _notifications;
		private VpnConnectionCounters _statistics;

		private readonly UnifiedSDK.Core.Model.ProvidedServer _serverInfo;
		private readonly VpnBackendMode _backendMode;
		private readonly string _protocolVersion;
		private readonly string _protocol;
		private readonly Guid _sessionId;
		private readonly Guid _attemptId;
		private readonly VpnLocation _virtualLocation;
		private readonly IPEndPoint _serverEndPoint;
		private readonly IPAddress _remoteAddress;
		private readonly bool _enableBypassDomains;
		private readonly bool _enableRouteDomains;
		private readonly NetworkCredential _credentials;
		private readonly string _serverName;

		public HydraPartnerConnectionInfo(UnifiedSDK.Tunnel.Model.Tunnel.ITunnelProvider tunnelProvider, UnifiedSDK.Tunnel.Model.Tunnel.ITunnelNotifications notifications, IVpnConnectionAttemptInfo attemptInfo, INetworkInterfaceConfigurationSuggestion configurationSuggestion, UnifiedSDK.Tunnel.Model.Tunnel.Hydra.HydraSessionInfo sessionInfo)
		{
			Check.NotNull(tunnelProvider, nameof(tunnelProvider));
			Check.NotNull(notifications, nameof(notifications));
			Check.NotNull(attemptInfo, nameof(attemptInfo));
			Check.NotNull(sessionInfo, nameof(sessionInfo));
		
			_tunnelProvider = tunnelProvider;
			_notifications = notifications;
			_backendMode = attemptInfo.Properties.BackendMode;
			_attemptId = attemptInfo.Properties.ConnectionAttemptId;
			_sessionId = sessionInfo?.SessionId ?? Guid.NewGuid();
			_protocolVersion = sessionInfo?.ProtocolVersion;
			_protocol = attemptInfo.Protocol;
			_virtualLocation = attemptInfo.Options.VirtualLocation;
			_enableBypassDomains = attemptInfo.Options.EnableBypassDomains;
			_enableRouteDomains = attemptInfo.Options.EnableRouteDomains;
			_credentials= attemptInfo.Credentials;
			// Server details come from the static SDK provider, not from tunnelProvider. They are
			// read once, so ServerEndPoint and ServerName keep these values. _serverInfo must be
			// assigned before the next two calls, which read it.
			_serverInfo = UnifiedSDK.Tunnel.SdkProvider.TunnelProvider.GetConnectedServerInfo();
			_serverEndPoint = GetServerEndPoint();
			_serverName = GetServerName();
			_remoteAddress = configurationSuggestion.Configuration.RemoteAddress;

			_notifications.TrafficChanged += OnTrafficChanged;
		}

		public VpnBackendMode BackendMode => _backendMode;

		public string ProtocolVersion => _protocolVersion;

		public string Protocol => _protocol;

		public Guid SessionId => _sessionId;

		public Guid AttemptId => _attemptId;

		public VpnLocation VirtualLocation => _virtualLocation;

		/// <summary>
		/// The adapter index is read from the provider on each access, unlike most properties here.
		/// When the provider reports no index, this returns NetworkInterfaceIndex.Unknown.
		/// </summary>
		public NetworkInterfaceIndex PrimaryNetworkAdapterId => (NetworkInterfaceIndex)(_tunnelProvider?.PrimaryNetworkInterfaceIndex ?? (int)NetworkInterfaceIndex.Unknown);

		public NetworkInterfaceIndex VirtualNetworkAdapterId => (NetworkInterfaceIndex)(_tunnelProvider?.TunnelNetworkInterfaceIndex ?? (int)NetworkInterfaceIndex.Unknown);

		public IPEndPoint ServerEndPoint => _serverEndPoint;

		public IPAddress RemoteAddress => _remoteAddress;

		public bool EnableBypassDomains => _enableBypassDomains;

		public bool EnableRouteDomains => _enableRouteDomains;

		public NetworkCredential Credentials => _credentials;

		public string ServerName => _serverName;

		public void Dispose()
        {
            // Setting _notifications to null makes a second Dispose a no-op.
            if (_notifications != null)
            {
                _notifications.TrafficChanged -= OnTrafficChanged;
                _notifications = null;
            }
        }


        /// <summary>
        /// Returns the counters from the most recent TrafficChanged event. Before the first event,
        /// it returns the field's default value.
        /// </summary>
        public VpnConnectionCounters GetStatistics() => _statistics;

		private void OnTrafficChanged(object sender, UnifiedSDK.Tunnel.Model.Common.TrafficCountersEventArgs e)
		{
			// Rx and Tx are stored as given. Each event replaces the previous counters rather than
			// adding to them.
			_statistics = new VpnConnectionCounters(e.Rx, e.Tx);
		}

		private IPEndPoint GetServerEndPoint()
		{
			if (_serverInfo != null)
			{
				IPAddress address = IPAddress.None;

				// IPv4 is preferred. IPv6 is tried only when IPv4 is null or does not parse. For
				// example, with IPv4 null, IPv6 "::1" and Port 8443, the result is [::1]:8443.
				if (_serverInfo.IPv4 != null && IPAddress.TryParse(_serverInfo.IPv4, out address))
				{
					return new IPEndPoint(address, _serverInfo.Port);
				}

				if (_serverInfo.IPv6 != null && IPAddress.TryParse(_serverInfo.IPv6, out address))
				{
					return new IPEndPoint(address, _serverInfo.Port);
				}
			}

			return new IPEndPoint(IPAddress.Any, 443);
		}

		private string GetServerName()
		{
			if (_serverInfo != null)
				return _serverInfo.Name;

			return string.Empty;
		}
	}

	internal class HydraPartnerFirewallRulesProducer : IDisposable
	{
		private readonly IHydraConsumeFirewallRules _firewallRules;
		private readonly UnifiedSDK.Tunnel.Model.Tunnel.ITunnelNotifications _notifications;
		/// <summary>
		/// Only the keys are used, and every value is null. The concurrent dictionary lets the
		/// socket handlers and Dispose run without a lock.
		/// </summary>
		private readonly ConcurrentDictionary<SocketInfo, object> _sockets;

		private IDisposable _processRule;
		private IDisposable _adapterRule;

        public HydraPartnerFirewallRulesProducer(UnifiedSDK.Tunnel.Model.Tunnel.ITunnelNotifications notifications, HydraExecutablePathProvider hydraExecutablePathProvider, IHydraConsumeFirewallRules firewallRules)
		{
			_sockets = new ConcurrentDictionary<SocketInfo, object>();

			Check.NotNull(notifications, nameof(notifications));
			Check.NotNull(firewallRules, nameof(firewallRules));
			Check.NotNull(hydraExecutablePathProvider, nameof(hydraExecutablePathProvider));

			_notifications = notifications;
			_firewallRules = firewallRules;
			// The process rule is created at construction. The adapter rule waits for the
			// Connected state, because the tunnel adapter index only arrives with that event.
			_processRule = _firewallRules.PermitProcess(hydraExecutablePathProvider.GetExecutablePath());
			_notifications.StateChanged += OnStateChanged;
			_notifications.SocketCreated += OnSocketCreated;
			_notifications.SocketClosed += OnSocketClosed;
		}

		private void OnStateChanged(object sender, UnifiedSDK.Tunnel.Model.Common.StateChangedEventArgs e)
		{
			if (e.State == UnifiedSDK.Core.Model.Enums.OperationalState.Connected)
			{
				// The adapter rule is created on the first Connected state. The handler then
				// detaches itself, so later Connected events do not create a second rule that
				// would overwrite _adapterRule.
				_adapterRule = _firewallRules.PermitNetworkAdapter((NetworkInterfaceIndex)e.TunnelAdapterIndex);
				_notifications.StateChanged -= OnStateChanged;
			}
		}

		private void OnSocketClosed(object sender, UnifiedSDK.Tunnel.Model.Tunnel.Hydra.Common.ValueEventArgs<UnifiedSDK.Tunnel.Model.Tunnel.Hydra.Common.SocketInfo> e)
		{
		    // The SDK socket info is converted to the Foundation SocketInfo. TryRemove finds the
		    // entry added in OnSocketCreated only if SocketInfo instances built from the same
		    // three values compare equal.
		    SocketInfo info = new SocketInfo(e.Value.LocalAddress, e.Value.RemoteAddress, e.Value.ProtocolType);

            _sockets.TryRemove(info, out _);
            _firewallRules.ForbidSocket(info);
		}

		private void OnSocketCreated(object sender, UnifiedSDK.Tunnel.Model.Tunnel.Hydra.Common.ValueEventArgs<UnifiedSDK.Tunnel.Model.Tunnel.Hydra.Common.SocketInfo> e)
		{
			SocketInfo info = new SocketInfo(e.Value.LocalAddress, e.Value.RemoteAddress, e.Value.ProtocolType);

			// TryAdd ignores a socket already present, but PermitSocket is still called for it.
			_sockets.TryAdd(info, null);
			_firewallRules.PermitSocket(info);
		}

		public void Dispose()
		{
			// StateChanged is detached here as well, in case Connected never arrived.
			_notifications.StateChanged -= OnStateChanged;
			_notifications.SocketCreated -= OnSocketCreated;
			_notifications.SocketClosed -= OnSocketClosed;
            // Each rule field is set to null after disposal, so a repeated Dispose does not
            // dispose a rule twice.
            _processRule?.Dispose();
            _processRule = null;
			_adapterRule?.Dispose();
			_adapterRule = null;

            // Every socket still tracked is forbidden before the set is cleared, so no permission
            // outlives this producer.
            foreach (var info in _sockets.Keys)
			{
				_firewallRules.ForbidSocket(info);
			}

			_sockets.Clear();
		}
	}
}
