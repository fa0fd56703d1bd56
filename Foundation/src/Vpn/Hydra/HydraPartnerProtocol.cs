/*
 * Decides for each VPN attempt whether to use the unified authentication path or the base Hydra
 * behaviour, and builds tunnel parameters for the unified path. CreateConnectionAttemptAsync reads
 * the authentication settings and asks the discovered protocol settings whether unified mode is on
 * for the virtual location. It then lets the prerequisites service decide; if that service says
 * no, the base attempt is used. ConnectAsync routes on a feature flag read once at construction
 * and on the attempt's backend mode. The private helpers turn a Hydra configuration, a suggested
 * adapter setup, a fresh login's access token and the attempt options into
 * HydraPartnerTunnelParameters.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Networking;
using Foundation.Common.Reactive;
using Foundation.ExtProc.Hydra;
using Foundation.Sdk;
using Foundation.Sdk.Features;
using Foundation.ServiceDiscovery.Configuration;
using Foundation.ServiceDiscovery.Configuration.UnifiedProtocols;
using Foundation.UnifiedAuthentication;
using Foundation.UnifiedAuthentication.Settings;
using Foundation.UnifiedAuthentication.State;
using Foundation.UnifiedAuthentication.Vpn;
using Foundation.Vpn.Identity;
using Foundation.Vpn.Networking;
using Foundation.Vpn.Reporting;
using NLog;
using UnifiedSDK.Core.Model;
using UnifiedSDK.Tunnel.Model.Tunnel;
using AdapterConfiguration = UnifiedSDK.Tunnel.Model.Tunnel.AdapterConfiguration;


namespace Foundation.Vpn.Hydra
{
    /// <summary>
    ///   Partner <see cref="HydraProtocol" /> implementation.
    ///   Stores user account information and applies it on connect.
    /// </summary>
    internal sealed partial class HydraPartnerProtocol : HydraProtocol
    {
        private static readonly ILogger Log = LogManager.GetCurrentClassLogger();
        private readonly IUnifiedAuthenticationSettingsProvider _unifiedAuthenticationSettingsProvider;
        private readonly IUnifiedConnectionAttemptPrerequisitesService _unifiedConnectionAttemptPrerequisitesService;
        private readonly IHydraLogManager _logManager;
        private readonly HydraExecutablePathProvider _pathProvider;
        private readonly IServiceConfigurationDiscoverer<UnifiedProtocolsSettings> _vpnProtocolImplementationSetting;
        private readonly IVpnConnectionErrorReportingService _vpnConnectionErrorReportingService;
        private readonly IUnifiedAuthenticationStateService _unifiedAuthenticationStateService;
        /// <summary>
        /// Read once in the constructor and never refreshed, so ConnectAsync routes on the flag
        /// value this instance was built with.
        /// </summary>
        private bool _isHydraV2_2Enabled;
        private bool _isHydraUnifiedEnabled;

        public HydraPartnerProtocol(IHydraConfigurationFactory configurationFactory,
            IAuthorizationStringBuilderFactory authorizationStringBuilderFactory,
            IPreferredNetworkDeviceProvider preferredNetworkDeviceProvider,
            IHydraLauncher hydraLauncher,
            IHydraConsumeFirewallRules firewallRules,
            ISocketFactoryRegistrar socketFactoryRegistrar,
            IProductInstance productInstance,
            IFeatureManager featureManager,
            INetworkInterfaceConfiguration networkInterfaceConfiguration,
            IUnifiedAuthenticationSettingsProvider unifiedAuthenticationSettingsProvider,
            IUnifiedConnectionAttemptPrerequisitesService unifiedConnectionAttemptPrerequisitesService,
            HydraExecutablePathProvider pathProvider,
            IHydraLogManager logManager,
            IServiceConfigurationDiscoverer<UnifiedProtocolsSettings> vpnProtocolImplementationSetting,
            IVpnConnectionErrorReportingService vpnConnectionErrorReportingService,
            IUnifiedAuthenticationStateService unifiedAuthenticationStateService)
            : base(configurationFactory, authorizationStringBuilderFactory, preferredNetworkDeviceProvider,
                hydraLauncher, firewallRules, socketFactoryRegistrar, productInstance, featureManager,
                networkInterfaceConfiguration)
        {
            // Only these five added dependencies are null-checked here; pathProvider and
            // vpnProtocolImplementationSetting are stored as given.
            Check.NotNull(unifiedAuthenticationSettingsProvider,
                nameof(unifiedAuthenticationSettingsProvider));
            Check.NotNull(unifiedConnectionAttemptPrerequisitesService,
                nameof(unifiedConnectionAttemptPrerequisitesService));
            Check.NotNull(vpnConnectionErrorReportingService, nameof(vpnConnectionErrorReportingService));
            Check.NotNull(logManager, nameof(logManager));
            Check.NotNull(unifiedAuthenticationStateService, nameof(unifiedAuthenticationStateService));
            _unifiedAuthenticationSettingsProvider = unifiedAuthenticationSettingsProvider;
            _unifiedConnectionAttemptPrerequisitesService = unifiedConnectionAttemptPrerequisitesService;
            _logManager = logManager;
            _vpnProtocolImplementationSetting = vpnProtocolImplementationSetting;
            _vpnConnectionErrorReportingService = vpnConnectionErrorReportingService;
            _unifiedAuthenticationStateService = unifiedAuthenticationStateService;
            _pathProvider = pathProvider;
            // Runs last, after the base constructor, so the flags are set before any connect call
            // can read them.
            InitializeFeatureSettings(featureManager);
        }

        public override async Task<IVpnConnectionAttemptInfo> CreateConnectionAttemptAsync(Guid attemptID,
            VpnOptions options, Reason reason)
        {
            Check.NotNull(options, nameof(options));
            Check.NotNull(reason, nameof(reason));
            
            // The settings are fetched first because the prerequisites service needs them together
            // with the options, reason and attempt ID.
            var settings = await _unifiedAuthenticationSettingsProvider.GetSettings()
                .ConfigureAwait(false);

            var diagnostics = new ConnectionDiagnostics();
            // This location-level flag is only an input. The prerequisites service returns the
            // final UnifiedConnectionPossible, which can still be false when this is true.
            var connectionPossible = await UseUnifiedHM(options.VirtualLocation);
            var checkResult = await _unifiedConnectionAttemptPrerequisitesService
                .GetConnectionAttemptPrerequisites(settings, options, reason, attemptID, diagnostics, Protocol.Hydra,
                    connectionPossible)
                .ConfigureAwait(false);

            // On fallback the diagnostics collected so far are not passed on; the base class
            // builds its own attempt.
            if (!checkResult.UnifiedConnectionPossible)
            {
                Log.Trace("Unknown error in UHM, using V2.2.");
                return await base.CreateConnectionAttemptAsync(attemptID, options, reason).ConfigureAwait(false);
            }

            // When unified is possible the service must supply Parameters; a null there throws
            // InvalidOperationException instead of reaching the core builder. The adapter type is
            // fixed to WinTun.
            return await CreateConnectionAttemptCore(options, reason, attemptID, diagnostics,
                    checkResult.Parameters ?? throw new InvalidOperationException(), NetworkAdapterType.WinTun)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Awaits the next value published for the location and reads only its HydraUnifiedEnabled
        /// flag.
        /// </summary>
        private async Task<bool> UseUnifiedHM(VpnLocation virtualLocation) =>
            (await _vpnProtocolImplementationSetting.GetObservable(virtualLocation).GetNextAsync()
                .ConfigureAwait(false)).HydraUnifiedEnabled;

        /// <summary>
        /// The unified path is taken only when the V2.2 flag is on and the attempt's backend mode
        /// is Unified. Every other case goes to the base implementation; for example, a Unified
        /// attempt with the flag off still connects through base.ConnectAsync.
        /// </summary>
        public override async Task<IVpnConnection> ConnectAsync(IVpnConnectionAttemptInfo connectionAttemptInfo,
            IVpnConnectionLogConsumer connectionLogConsumer, IVpnOperationDurationTracker durationMeter,
            CancellationToken cancellationToken)
        {
            Check.NotNull(connectionAttemptInfo, nameof(connectionAttemptInfo));

            if (_isHydraV2_2Enabled)
            {
                if (GetBackendMode(connectionAttemptInfo) == VpnBackendMode.Unified)
                {
                    return await ConnectWithNewUnifiedModelAsync(connectionAttemptInfo, connectionLogConsumer,
                            durationMeter, cancellationToken)
                        .ConfigureAwait(false);
                }

                return await base.ConnectAsync(connectionAttemptInfo, connectionLogConsumer, durationMeter,
                        cancellationToken)
                    .ConfigureAwait(false);
            }

            return await base.ConnectAsync(connectionAttemptInfo, connectionLogConsumer, durationMeter, cancellationToken)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Checks the adapter state for WinTun first and passes the returned adapter to the
        /// suggestion call, so the suggestion is always made for the checked adapter.
        /// </summary>
        private async Task<INetworkInterfaceConfigurationSuggestion> SuggestConfigurationAsync(
            IVpnConnectionAttemptInfo connectionAttemptInfo,
            IVpnOperationDurationTracker durationMeter, CancellationToken cancellationToken)
        {
            var networkAdapterType = NetworkAdapterType.WinTun;
            var adapter = await CheckNetworkAdapterState(durationMeter, connectionAttemptInfo.NetworkAdapter,
                    networkAdapterType);
            // Timing starts after the adapter check, so this measurement covers only the
            // suggestion call.
            durationMeter.TrackOperationStart("Configuration suggestion duration");
            var suggestion = await NetworkInterfaceConfiguration
                .SuggestConfigurationAsync(adapter, networkAdapterType, cancellationToken).ConfigureAwait(false);
            return suggestion;
        }

        /// <summary>
        /// Reporting does not block the connection: the error is recorded and base validation still
        /// runs and decides the outcome.
        /// </summary>
        protected override Task ValidateBeforeConnectAsync(IVpnConnectionAttemptInfo connectionAttemptInfo,
            HydraConfiguration configuration)
        {
            // An empty authorization string is reported only for Unified backend attempts; other
            // modes pass through without a report.
            if (string.IsNullOrEmpty(configuration.AuthorizationString)
                && connectionAttemptInfo.Properties.BackendMode == VpnBackendMode.Unified)
            {
                // If the attempt is not a HydraConnectionAttemptInfo, the report receives null
                // diagnostics.
                _vpnConnectionErrorReportingService.ReportInvalidConnectionAttemptError(
                    (connectionAttemptInfo as HydraConnectionAttemptInfo)?.ConnectionDiagnostics);
            }

            return base.ValidateBeforeConnectAsync(connectionAttemptInfo, configuration);
        }

        private static void FillConnectionLog(string logsFromHost, IVpnConnectionLogConsumer connectionLogConsumer)
        {
            // Parses the raw host log text into entries first, then hands them to the consumer.
            HydraConnectionLogHelper.FillConnectionLog(HydraConnectionLogHelper.ParseConnectionLog(logsFromHost),
                connectionLogConsumer);
        }

        /// <summary>
        /// Only Hydra attempt infos can record a protocol version; other attempt types are silently
        /// left unchanged.
        /// </summary>
        private static void FillVersion(string protocolVersion, IVpnConnectionAttemptInfo connectionAttemptInfo)
        {
            if (connectionAttemptInfo is HydraConnectionAttemptInfo hydraConnectionAttemptInfo)
            {
                hydraConnectionAttemptInfo.FillVersion(protocolVersion);
            }
        }

        private async Task<HydraPartnerTunnelParameters> InitializeTunnel(
            HydraConfiguration configuration, INetworkInterfaceConfigurationSuggestion configurationSuggestion,
            IVpnConnectionAttemptInfo connectionAttemptInfo)
        {
            var config = ToAdapterConfig(configurationSuggestion);

            // A supplied ProvideResult takes priority; only without one are credentials built from
            // the configuration's route addresses.
            var result = configuration.ProvideResult ?? HydraPartnerProtocol.ToCredentials(configuration);

            // A login runs every time a tunnel is initialized, to get the access token placed in
            // the parameters below. It uses CancellationToken.None, so the caller cannot cancel
            // it.
            var state = await _unifiedAuthenticationStateService.Login(
                    new Reason("Create hydra connection tunnel", Reason.ReasonTrigger.UserRequestedFromUI), CancellationToken.None);
            
            // The configuration string follows the credential source: the template when
            // ProvideResult is present, otherwise the configuration's own string form.
            var configurationString = configuration.ProvideResult != null
                ? configuration.GetTemplate(false)
                : configuration.ToString(false);

            // Certificate is always null here. BlockLocalNetworks is the inverse of
            // LocalNetworkAccess, so allowing local access sends false.
            return new HydraPartnerTunnelParameters
            {
                AdapterConfig = config,
                Certificate = null,
                HydraConfiguration = new UnifiedSDK.Tunnel.Model.Tunnel.Hydra.Config.HydraConfiguration(configurationString),
                LogFilePath = _logManager.LogFilePath,
                Severity = _logManager.LogSeverity,
                Credentials = result,
                RouteViaVpnEnabled = connectionAttemptInfo.Options.EnableRouteDomains,
                EnablePreventIpLeak = connectionAttemptInfo.Options.EnableIPLeakPrevention,
                EnableKillSwitch = connectionAttemptInfo.Options.KillSwitch,
                BlockLocalNetworks = !connectionAttemptInfo.Options.LocalNetworkAccess,
                Hash = ProductInstance.DeviceHash.Value,
                AccessToken = state.AccessToken,
            };
        }

        /// <summary>
        /// Deconstructs the suggestion's configuration tuple into its four fields and maps each one
        /// onto the adapter model.
        /// </summary>
        private AdapterConfiguration ToAdapterConfig(INetworkInterfaceConfigurationSuggestion configurationSuggestion)
        {
            var (dhcpEnabled, localIpAddress, remoteIpAddress, netMask) = configurationSuggestion.Configuration;
            return new AdapterConfiguration
            {
                AdapterName = ProductInstance.PrimaryCanonicalName + AdapterNameSuffix,
                DefaultDnsAddress = NetworkExtension.DefaultDnsAddress,
                LocalAddress = localIpAddress,
                RemoteAddress = remoteIpAddress,
                NetworkMask = netMask,
                UseDhcp = dhcpEnabled
            };
        }

        private static Credentials ToCredentials(HydraConfiguration a)
        {
            var result = new Credentials();
            result.Servers
                .AddRange(a.GetRoutesAddresses().Select(p => new ProvidedServer
                {
                    Address = p.ToString(),
                    IPv4 = p.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork ? p.ToString() : null,
                    IPv6 = p.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? p.ToString() : null
                }));
            return result;
        }

        private void InitializeFeatureSettings(IFeatureManager featureManager)
        {
            // Both flags come from the feature manager passed to the constructor, the same one
            // given to the base class.
            _isHydraV2_2Enabled = featureManager.IsFeatureEnabled(FeatureKey.VpnEnableHydra_V2_2);
            _isHydraUnifiedEnabled = featureManager.IsFeatureEnabled(FeatureKey.VpnEnableHydraBackendForAll);
        }
    }
}
