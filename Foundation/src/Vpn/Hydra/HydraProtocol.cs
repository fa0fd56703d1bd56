/*
 * Builds and starts connection attempts over the Hydra VPN protocol. CreateConnectionAttemptAsync
 * delegates to CreateConnectionAttemptCore, which gets a HydraConfiguration from
 * CreateConfiguration, where the backend mode picks the authorization source. It then pairs that
 * configuration with a resolved network adapter in a HydraConnectionAttemptInfo. The static
 * helpers cast that attempt info back to read its backend mode, configuration and routes.
 * Host-side helpers drive a MelraDor host: InitNetworkDevice pushes configuration and interface
 * settings in a fixed order and then confirms or dismisses the interface suggestion, and
 * ConnectHostAsync starts the host and waits for it to run, fail or exhaust. The injected services
 * are reached by subclasses through the protected properties.
 */
using System;
using System.Globalization;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

using Foundation.Backend.UnifiedSdk.NodeDiscovery;
using Foundation.Common;
using Foundation.Common.Interop;
using Foundation.Common.Networking;
using Foundation.Common.Threading;
using Foundation.ExtProc.Hydra;
using Foundation.Sdk;
using Foundation.Sdk.Features;
using Foundation.Vpn.Hydra;
using Foundation.Vpn.Identity;
using Foundation.Vpn.Networking;
using Foundation.Vpn.Reporting;
using Foundation.UnifiedAuthentication.Vpn;

using JetBrains.Annotations;

using NLog;

using Check = Foundation.Annotations.Check;

namespace Foundation.Vpn.Hydra
{
    internal partial class HydraProtocol : IVpnProtocol
    {
        /// <summary>
        /// Returned by Name, so this is the string the protocol is identified by.
        /// </summary>
        public const string ProtocolName = "hydra";
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private readonly IAuthorizationStringBuilderFactory _authorizationStringBuilderFactory;
        private readonly IHydraConfigurationFactory _configurationFactory;
        private readonly IHydraLauncher _hydraLauncher;
        private readonly IPreferredNetworkDeviceProvider _preferredNetworkDeviceProvider;
        private readonly IFeatureManager _featureManager;
        private readonly IHydraConsumeFirewallRules _firewallRules;
        private readonly INetworkInterfaceConfiguration _networkInterfaceConfiguration;
        private readonly IProductInstance _productInstance;
        private readonly ISocketFactoryRegistrar _socketFactoryRegistrar;

        public HydraProtocol(
            [NotNull] IHydraConfigurationFactory configurationFactory,
            [NotNull] IAuthorizationStringBuilderFactory authorizationStringBuilderFactory,
            [NotNull] IPreferredNetworkDeviceProvider preferredNetworkDeviceProvider,
            [NotNull] IHydraLauncher hydraLauncher,
            [NotNull] IHydraConsumeFirewallRules firewallRules,
            [NotNull] ISocketFactoryRegistrar socketFactoryRegistrar,
            [NotNull] IProductInstance productInstance,
            [NotNull] IFeatureManager featureManager,
            [NotNull] INetworkInterfaceConfiguration networkInterfaceConfiguration)
        {
            // All nine dependencies are rejected when null, so every field below can be used
            // without null checks.
            Check.NotNull(configurationFactory, nameof(configurationFactory));
            Check.NotNull(authorizationStringBuilderFactory, nameof(authorizationStringBuilderFactory));
            Check.NotNull(preferredNetworkDeviceProvider, nameof(preferredNetworkDeviceProvider));
            Check.NotNull(hydraLauncher, nameof(hydraLauncher));
            Check.NotNull(firewallRules, nameof(firewallRules));
            Check.NotNull(socketFactoryRegistrar, nameof(socketFactoryRegistrar));
            Check.NotNull(productInstance, nameof(productInstance));
            Check.NotNull(featureManager, nameof(featureManager));
            Check.NotNull(networkInterfaceConfiguration, nameof(networkInterfaceConfiguration));

            _configurationFactory = configurationFactory;
            _authorizationStringBuilderFactory = authorizationStringBuilderFactory;
            _preferredNetworkDeviceProvider = preferredNetworkDeviceProvider;
            _hydraLauncher = hydraLauncher;
            _firewallRules = firewallRules;
            _socketFactoryRegistrar = socketFactoryRegistrar;
            _productInstance = productInstance;
            _featureManager = featureManager;
            _networkInterfaceConfiguration = networkInterfaceConfiguration;
        }

        public string Name => ProtocolName;

        /// <summary>
        /// The protected accessors give derived classes the injected services without exposing the
        /// private fields.
        /// </summary>
        protected IHydraConsumeFirewallRules FirewallRules => _firewallRules;

        protected INetworkInterfaceConfiguration NetworkInterfaceConfiguration => _networkInterfaceConfiguration;

        protected IProductInstance ProductInstance => _productInstance;

        protected ISocketFactoryRegistrar SocketFactoryRegistrar => _socketFactoryRegistrar;

        /// <summary>
        /// The cast throws InvalidCastException when the attempt info is not a
        /// HydraConnectionAttemptInfo, so only attempts built by CreateConnectionAttemptCore may be
        /// passed here.
        /// </summary>
        protected static VpnBackendMode GetBackendMode([NotNull] IVpnConnectionAttemptInfo connectionAttemptInfo)
        {
            return ((HydraConnectionAttemptInfo)connectionAttemptInfo).Properties.BackendMode;
        }

        protected static HydraConfiguration ExtractHydraConfiguration([NotNull] IVpnConnectionAttemptInfo connectionAttemptInfo)
        {
            return ((HydraConnectionAttemptInfo)connectionAttemptInfo).HydraConfiguration;
        }

        /// <summary>
        /// Virtual entry point that always uses the V1 backend and a fresh ConnectionDiagnostics;
        /// derived classes can override it to supply other creation parameters.
        /// </summary>
        public virtual Task<IVpnConnectionAttemptInfo> CreateConnectionAttemptAsync(Guid attemptID, [NotNull] VpnOptions options, [NotNull] Reason reason)
        {
            Check.NotNull(options, nameof(options));
            Check.NotNull(reason, nameof(reason));

            // With V1 and no node discovery result, CreateConfiguration takes the V1 branch and
            // passes null serialized routes to the configuration factory.
            var parameters = new ConnectionAttemptCreationParameters(VpnBackendMode.V1, null, default(VpnRoutesSource), null, null, null);

            return CreateConnectionAttemptCore(options, reason, attemptID, new ConnectionDiagnostics(), parameters);
        }

        protected async Task<IVpnConnectionAttemptInfo> CreateConnectionAttemptCore(
            [NotNull] VpnOptions options,
            [NotNull] Reason reason,
            Guid attemptID,
            ConnectionDiagnostics connectionDiagnostics,
            [NotNull] ConnectionAttemptCreationParameters parameters,
            NetworkAdapterType networkAdapterType = NetworkAdapterType.TunTap)
        {
            Check.NotNull(options, nameof(options));
            Check.NotNull(reason, nameof(reason));

            var properties = new VpnConnectionProperties(attemptID)
            {
                Reason = reason,
                BackendMode = parameters.BackendMode,
                RoutesSource = parameters.RoutesSource,
                CarrierId = parameters.CarrierId
            };

            // CancellationToken.None means configuration creation cannot be cancelled from this
            // path.
            var configuration = await CreateConfiguration(options, properties, parameters, CancellationToken.None)
                .ConfigureAwait(false);

            // Non-TunTap adapter types keep EmptyAdapter here; the device for them is set up later
            // by name in InitNetworkDeviceCore.
            var adapter = NetworkAdapter.EmptyAdapter;

            if (networkAdapterType == NetworkAdapterType.TunTap)
            {
                // The TunTap adapter is looked up by the preferred device's service name, and a
                // missing adapter fails the attempt at creation instead of at connect time.
                adapter = await NetworkAdapterManager.GetNetworkAdapterByServiceName(_preferredNetworkDeviceProvider.PreferredNetworkDevice)
                    .ConfigureAwait(false);

                if (adapter == NetworkAdapter.EmptyAdapter)
                {
                    throw new InvalidOperationException(HydraStrings.NetworkInterfaceNotFoundDescriptionMessage);
                }
            }
            
            // A null discovery result yields null routes through the null-conditional, but a
            // non-null result of another type makes the cast throw InvalidCastException.
            var hydraDnsRoutes = ((HydraVpnNodeDiscoveryResult)parameters.NodeDiscoveryResult)?.DefaultSectionRoutes;
            return new HydraConnectionAttemptInfo(configuration, options, properties, adapter, connectionDiagnostics, hydraDnsRoutes, parameters.Credentials, parameters.RoutesSource);
        }

        private static HydraRoutesConfiguration HydraRoutes([NotNull] IVpnConnectionAttemptInfo connectionAttemptInfo)
        {
            return ((HydraConnectionAttemptInfo)connectionAttemptInfo).DefaultSectionRoutes;
        }

        /// <summary>
        /// Reports availability only when the Hydra feature flag is on and the preferred adapter is
        /// found; a flag that is off skips the adapter lookup entirely.
        /// </summary>
        public async Task<bool> IsAvailable()
        {
            if (!_featureManager.IsFeatureEnabled(HydraFeature.HydraProtocol))
            {
                return false;
            }

            var adapter = await NetworkAdapterManager.GetNetworkAdapterByServiceName(_preferredNetworkDeviceProvider.PreferredNetworkDevice)
                .ConfigureAwait(false);

            return adapter != null && adapter != NetworkAdapter.EmptyAdapter;
        }

        /// <summary>
        /// Default hook does nothing and completes at once; derived classes override it to reject
        /// an attempt before connecting.
        /// </summary>
        protected virtual async Task ValidateBeforeConnectAsync([NotNull] IVpnConnectionAttemptInfo connectionAttemptInfo, [NotNull] HydraConfiguration configuration)
        {
            await Task.CompletedTask;
        }

        /// <summary>
        /// Only TunTap adapters are checked and enabled; for any other type the adapter passed in
        /// is returned unchanged, even if it is null.
        /// </summary>
        protected async Task<NetworkAdapter> CheckNetworkAdapterState(IVpnOperationDurationTracker durationMeter, [CanBeNull] NetworkAdapter networkAdapter, NetworkAdapterType networkAdapterType)
        {
            if (networkAdapterType == NetworkAdapterType.TunTap)
            {
                if (networkAdapter == null || networkAdapter == NetworkAdapter.EmptyAdapter)
                {
                    throw new VpnAdapterException(NetworkAdapterStatus.AdapterNotFound, "Hydra adapter cannot be found");
                }

                durationMeter.TrackOperationStart("Enable-TransportAdapter");
                // The enabled adapter returned here replaces the argument, and its Index is what
                // later identifies the device to the host.
                networkAdapter = await NetworkAdapterManager.EnsureNetworkAdapterEnabled(networkAdapter).ConfigureAwait(false);

                if (!networkAdapter.Index.HasValue)
                {
                    throw new VpnAdapterException(NetworkAdapterStatus.AdapterNotFound, "Hydra adapter does not have \"Index\" property");
                }
            }

            return networkAdapter;
        }

        protected async Task<HydraConfiguration> CreateConfiguration([NotNull] VpnOptions options, [NotNull] VpnConnectionProperties properties, [NotNull] ConnectionAttemptCreationParameters parameters, CancellationToken cancellationToken)
        {
            var backendMode = parameters.BackendMode;

            // Routes come from the Hydra discovery result's routes string, falling back to the
            // credentials' routes JSON; a null result or any other result type gives null.
            var serializedRoutes = parameters.NodeDiscoveryResult switch
            {
                HydraVpnNodeDiscoveryResult result => result.RoutesConfigurationString ?? result.Credentials.HydraRoutesJson,
                _ => null,
            };

            var configuration = await _configurationFactory.Create(options.VirtualLocation, backendMode, parameters.RoutesSource, serializedRoutes, cancellationToken)
                .ConfigureAwait(false);

            // V2 takes credentials and username from node discovery, with an empty authorization
            // string when there is no username; V1 uses the caller's authorization string or
            // builds one; any other mode throws.
            if (backendMode == VpnBackendMode.V2)
            {
                configuration.ProvideResult = parameters.NodeDiscoveryResult?.Credentials;
                configuration.AuthorizationString = parameters.NodeDiscoveryResult?.Username ?? string.Empty;
            }
            else if (backendMode == VpnBackendMode.V1)
            {
                configuration.AuthorizationString = options.AuthorizationString ?? CreateAuthorizationString(options, properties);
            }
            else
            {
                throw new InvalidOperationException();
            }

            return configuration;
        }

        /// <summary>
        /// Builds a V1 authorization string from the options and properties with a fixed protocol
        /// version, endpoint and domain; the builder is disposed after Build.
        /// </summary>
        private string CreateAuthorizationString([NotNull] VpnOptions options, [NotNull] VpnConnectionProperties properties)
        {
            using (var builder = _authorizationStringBuilderFactory.Create(options, properties))
            {
                builder.Protocol(Protocol.Version4);
                builder.ServerEndPoint(new IPEndPoint(0, 443));
                builder.ServerDomain(string.Empty);

                return builder.Build();
            }
        }

        private static async Task ConnectHostAsync([NotNull] MelraDor host, CancellationToken cancellationToken)
        {
            // cts exists so the catch block can cancel the pending event waits through the linked
            // token without cancelling the caller's token.
            using (var cts = new CancellationTokenSource())
            using (var connectCancellationSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, cts.Token))
            try
            {
                // Both waits are registered before Start, so a state change or error raised
                // synchronously during Start is not missed; only the Running state completes the
                // state wait.
                var stateChangedTask = TaskServices.WaitForEventAsync<ValueEventArgs<OperationalState>>((handler) => host.StateChanged += handler, (handler) => host.StateChanged -= handler, (args) => args.Value == OperationalState.Running, connectCancellationSource.Token);
                var errorOccurredTask = TaskServices.WaitForEventAsync<ValueEventArgs<OperationalError>>((handler) => host.ErrorOccurred += handler, (handler) => host.ErrorOccurred -= handler, connectCancellationSource.Token);

                connectCancellationSource.Token.ThrowIfCancellationRequested();

                host.Start();

                connectCancellationSource.Token.ThrowIfCancellationRequested();

                // Whichever of running, error or host exhaustion finishes first decides the
                // outcome; for example, an error arriving before Running makes the method throw
                // even if Running follows.
                var firstCompletedTask = await Task.WhenAny(stateChangedTask, errorOccurredTask, host.Exhausted).ConfigureAwait(false);

                if (firstCompletedTask == errorOccurredTask)
                {
                    var args = await errorOccurredTask.ConfigureAwait(false);
                    // The error is reported as its numeric enum value formatted with the invariant
                    // culture, so the message text does not depend on locale.
                    throw new VpnException(((int)args.Value).ToString(CultureInfo.InvariantCulture));
                }
                else if (firstCompletedTask == host.Exhausted)
                {
                    throw new VpnException("Host exhausted");
                }
                else
                {
                    // Awaiting the completed task rethrows any fault or cancellation from the
                    // state wait, and the token is checked again so a cancel that arrives with
                    // Running still fails the call.
                    await firstCompletedTask.ConfigureAwait(false);
                    connectCancellationSource.Token.ThrowIfCancellationRequested();
                    errorOccurredTask = null;
                }
            }
            catch
            {
                // On any failure the outstanding event waits are cancelled before the exception is
                // rethrown unchanged.
                cts.Cancel();
                throw;
            }
        }

        private NetworkDeviceInfo InitNetworkDevice(MelraDor host, HydraConfiguration configuration, long? adapterId, INetworkInterfaceConfigurationSuggestion configurationSuggestion, IVpnOperationDurationTracker durationMeter, NetworkAdapterType networkAdapterType, CancellationToken cancellationToken)
        {
            try
            {
                // The interface suggestion is confirmed only when device initialization succeeds.
                var deviceInfo = InitNetworkDeviceCore(host, configuration, adapterId, configurationSuggestion, durationMeter, networkAdapterType, cancellationToken);

                configurationSuggestion.Confirm();

                return deviceInfo;
            }
            catch (VpnAdapterException v) when (v.AdapterStatus == NetworkAdapterStatus.WrongConfiguration)
            {
                configurationSuggestion.Dismiss();
                throw;
            }
        }

        private NetworkDeviceInfo InitNetworkDeviceCore(MelraDor host, HydraConfiguration configuration, long? adapterId, INetworkInterfaceConfigurationSuggestion configurationSuggestion, IVpnOperationDurationTracker durationMeter, NetworkAdapterType networkAdapterType, CancellationToken cancellationToken)
        {
            // Cancellation is checked between host calls, so a cancel stops before the next step
            // but does not undo settings already pushed to the host.
            cancellationToken.ThrowIfCancellationRequested();

            durationMeter.TrackOperationStart("Stage 2.1");
            host.AssignIsolatedStoragePath(_hydraLauncher.IsolatedStoragePath);

            // The trace log receives the ToString(true) form of the configuration, while the host
            // is given the ToString(false) form.
            if (Logger.IsTraceEnabled) Logger.Trace("[vpn][hydra].AssignConfiguration:\n" + configuration.ToString(true));

            cancellationToken.ThrowIfCancellationRequested();

            durationMeter.TrackOperationStart("Vpn.AssignConfiguration");
            host.AssignConfiguration(configuration.ToString(false));

            cancellationToken.ThrowIfCancellationRequested();

            durationMeter.TrackOperationStart("Vpn.EnableAuditOutstandingSockets");
            host.EnableAuditOutstandingSockets(true);

            cancellationToken.ThrowIfCancellationRequested();

            durationMeter.TrackOperationStart("Vpn.EnableAuditTraffic");
            host.EnableAuditTraffic(true);

            // The suggestion supplies DHCP mode and static addresses together; the addresses are
            // assigned first and DHCP is switched on or off afterwards.
            var (dhcpEnabled, ip, netmask, gateway) = configurationSuggestion.Configuration;

            cancellationToken.ThrowIfCancellationRequested();

            durationMeter.TrackOperationStart("Vpn.AssignInterfaceConfiguration");
            host.AssignInterfaceConfiguration(ip.ToString(), netmask.ToString(), gateway.ToString());

            cancellationToken.ThrowIfCancellationRequested();

            durationMeter.TrackOperationStart("Vpn.AssignDomainAddress");
            // DNS is always the shared default address, not a value from the configuration or the
            // suggestion.
            host.AssignDnsAddress(NetworkExtension.DefaultDnsAddress.ToString());

            cancellationToken.ThrowIfCancellationRequested();

            durationMeter.TrackOperationStart("Vpn.EnableDhcp");
            host.EnableDhcp(dhcpEnabled);

            // A WinTun device is opened by an adapter name derived from the product's canonical
            // name, so no adapter id is needed on this path.
            if (networkAdapterType == NetworkAdapterType.WinTun)
            {
                cancellationToken.ThrowIfCancellationRequested();
                durationMeter.TrackOperationStart("Vpn.SetWinTunAdapterName");
                host.SetWinTunAdapterName($"{ProductInstance.PrimaryCanonicalName} Adapter");

                cancellationToken.ThrowIfCancellationRequested();
                durationMeter.TrackOperationStart("Vpn.InitNetworkDevice");
                return host.InitNetworkDevice(
                    NetworkDevice.WinTun,
                    ""
                );
            }

            cancellationToken.ThrowIfCancellationRequested();
            durationMeter.TrackOperationStart("Vpn.InitNetworkDeviceByAdapterId");
            // Every other adapter type is opened by id, so adapterId must have a value here;
            // casting a null long? throws InvalidOperationException.
            return host.InitNetworkDeviceByAdapterId((long)adapterId);
        }

        private static void FillProtocolVersion(MelraDor vpnHost, IVpnConnectionAttemptInfo connectionAttemptInfo)
        {
            try
            {
                // Only Hydra attempt info receives a version read from the host; other attempt
                // types are left unchanged.
                if (connectionAttemptInfo is HydraConnectionAttemptInfo hydraInfo)
                {
                    hydraInfo.FillVersion(new HydraVersionProvider(vpnHost));
                }
            }
            catch (Exception e) when (!(e is ExtProcException) || !(e is HydraException))
            {
                // The format argument names which part, here the version, could not be filled into
                // the connection log.
                Logger.Error(e, StringStorage.ConnectionLog_FillFailed, "Version");
            }
        }

        private static void FillConnectionLog(MelraDor vpnHost, IVpnConnectionLogConsumer _connectionLogConsumer)
        {
            try
            {
                // Copies log data from the host into the consumer; a failure is logged under "Log"
                // within the catch filter below.
                HydraConnectionLogHelper.FillConnectionLog(vpnHost, _connectionLogConsumer);
            }
            catch (Exception e) when (!(e is ExtProcException) || !(e is HydraException))
            {
                Logger.Error(e, StringStorage.ConnectionLog_FillFailed, "Log");
            }
        }
    }
}
