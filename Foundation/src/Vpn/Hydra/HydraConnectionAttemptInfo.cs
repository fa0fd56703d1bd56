/*
 * Carries everything one Hydra connection attempt needs: the configuration, options, connection
 * properties, adapter, credentials, routes source, diagnostics and default-section routes, all
 * fixed at construction. Most values are exposed read-only. The protocol version starts out null
 * and is set later through either FillVersion overload; the first non-null value is kept, and
 * later calls change nothing.
 */
using Foundation.Annotations;
using Foundation.Backend.UnifiedSdk.NodeDiscovery;
using Foundation.Common.Networking;
using System.Net;
using Foundation.ExtProc.Hydra;

namespace Foundation.Vpn.Hydra
{
    internal sealed class HydraConnectionAttemptInfo : IVpnConnectionAttemptInfo
    {
        private readonly HydraConfiguration configuration;
        private readonly VpnOptions options;
        private readonly VpnConnectionProperties properties;
        private readonly NetworkAdapter networkAdapter;
        private readonly NetworkCredential credential;
        private readonly VpnRoutesSource routesSource;
        private string protocolVersion;

        public HydraConnectionAttemptInfo(
            HydraConfiguration configuration,
            VpnOptions options,
            VpnConnectionProperties properties,
            NetworkAdapter adapterToUse, 
            ConnectionDiagnostics connectionDiagnostics,
            HydraRoutesConfiguration defaultSectionRoutes,
            NetworkCredential credentials, 
            VpnRoutesSource routesSource)
        {
            // Only these five arguments are checked; credentials, defaultSectionRoutes and
            // routesSource may be null and are stored as given.
            Check.NotNull(configuration, nameof(configuration));
            Check.NotNull(options, nameof(options));
            Check.NotNull(properties, nameof(properties));
            Check.NotNull(adapterToUse, nameof(adapterToUse));
            Check.NotNull(connectionDiagnostics, nameof(connectionDiagnostics));

            this.configuration = configuration;
            this.options = options;
            this.properties = properties;
            networkAdapter = adapterToUse;
            credential = credentials;
            this.routesSource = routesSource;
            ConnectionDiagnostics = connectionDiagnostics;
            DefaultSectionRoutes = defaultSectionRoutes;
        }

        public HydraConfiguration HydraConfiguration => configuration;
        public VpnOptions Options => options;
        public string Protocol => VpnProtocol.Hydra;
        public VpnConnectionProperties Properties => properties;

        /// <summary>
        /// CreateServiceDiscoveryContent runs again on every read of this property; the result is
        /// not cached.
        /// </summary>
        public VpnServiceDiscoveryConfiguration Configuration => configuration.CreateServiceDiscoveryContent();
        public NetworkAdapter NetworkAdapter => networkAdapter;
        public string ProtocolVersion { get => protocolVersion; private set => protocolVersion = value; }
        public NetworkCredential Credentials => credential;
        public VpnRoutesSource RoutesSource => routesSource;
        public ConnectionDiagnostics ConnectionDiagnostics { get; private set; }
        public HydraRoutesConfiguration DefaultSectionRoutes { get; private set; }

        public void FillVersion(IVpnProtocolVersionProvider versionProvider)
        {
            // The ??= operator queries the provider only while the version is still null. Once
            // either overload has set it, the provider is not called at all, so a version set
            // earlier is never overwritten.
            protocolVersion ??= versionProvider.GetProtocolVersion();
        }

        public void FillVersion(string version)
        {
            // The same first-wins rule applies here: passing null leaves the field null, so a
            // later call can still fill it.
            protocolVersion ??= version;
        }
    }
}
