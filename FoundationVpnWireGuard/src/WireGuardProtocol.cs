using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Backend.UnifiedSdk.NodeDiscovery;
using Foundation.Common;
using Foundation.Networking;
using Foundation.ServiceDiscovery;
using Foundation.Sdk;
using Foundation.UnifiedAuthentication.Vpn;
using Foundation.Vpn.Identity;
using NLog;
using UnifiedSDK.Core.Model;
using UnifiedSDK.Tunnel;
using IApiClient = Foundation.Backend.Elite.IApiClient;

namespace Foundation.Vpn.WireGuard
{
    /// <summary>
    /// Connects with WireGuard: the attempt takes the location's servers from configuration and
    /// the account's VPN token; connecting opens a session on the server and starts the tunnel
    /// with the configuration it gives.
    /// </summary>
    internal abstract class WireGuardProtocol : IVpnProtocol
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        protected WireGuardProtocol(
            [NotNull] IApiClient apiClient,
            [NotNull] WireGuardServerCatalog serverCatalog,
            [NotNull] ILibraryLoader libraryLoader,
            [NotNull] IAuthorizationStringBuilderFactory authorizationStringBuilderFactory,
            [NotNull] INetworkInterfaceCatalog networkInterfaceCatalog,
            [NotNull] IProductInstance productInstance,
            [NotNull] IWireGuardConsumeFirewallRules firewallRules,
            [NotNull] IConfigurationDiscoverer configurationDiscoverer)
        {
            ApiClient = Check.NotNull(apiClient, nameof(apiClient));
            ServerCatalog = Check.NotNull(serverCatalog, nameof(serverCatalog));
            LibraryLoader = Check.NotNull(libraryLoader, nameof(libraryLoader));
            AuthorizationStringBuilderFactory = Check.NotNull(authorizationStringBuilderFactory, nameof(authorizationStringBuilderFactory));
            NetworkInterfaceCatalog = Check.NotNull(networkInterfaceCatalog, nameof(networkInterfaceCatalog));
            ProductInstance = Check.NotNull(productInstance, nameof(productInstance));
            FirewallRules = Check.NotNull(firewallRules, nameof(firewallRules));
            ConfigurationDiscoverer = Check.NotNull(configurationDiscoverer, nameof(configurationDiscoverer));
        }

        public string Name => Constants.VpnProtocol;

        protected IApiClient ApiClient { get; }

        protected WireGuardServerCatalog ServerCatalog { get; }

        protected ILibraryLoader LibraryLoader { get; }

        protected IAuthorizationStringBuilderFactory AuthorizationStringBuilderFactory { get; }

        protected INetworkInterfaceCatalog NetworkInterfaceCatalog { get; }

        protected IProductInstance ProductInstance { get; }

        protected IWireGuardConsumeFirewallRules FirewallRules { get; }

        protected IConfigurationDiscoverer ConfigurationDiscoverer { get; }

        /// <summary>
        /// The tunnel service's executable, set when a connection starts.
        /// </summary>
        protected string ServiceExePath { get; set; }

        /// <summary>
        /// The tunnel configuration's file, set when a connection starts; its name names the tunnel.
        /// </summary>
        protected string ConfigFilePath { get; set; }

        /// <summary>
        /// Short name of the tunnel's service; null before a connection started.
        /// </summary>
        protected string ServiceName => ConfigFilePath == null ? null : Constant.TunSubDomain + Path.GetFileNameWithoutExtension(ConfigFilePath);

        /// <summary>
        /// Loads the native library only to see whether it loads; the loader is disposed again once
        /// IsLoaded has been read, also when reading it throws.
        /// </summary>
        public Task<bool> IsAvailable()
        {
            LibraryLoader.Load();
            try
            {
                return Task.FromResult(LibraryLoader.IsLoaded);
            }
            finally
            {
                LibraryLoader.Dispose();
            }
        }

        /// <summary>
        /// Takes the location's servers from configuration and the account's VPN token.
        /// </summary>
        public virtual async Task<IVpnConnectionAttemptInfo> CreateConnectionAttemptAsync(Guid attemptID, [NotNull] VpnOptions options, [NotNull] Reason reason)
        {
            Check.NotNull(options, nameof(options));
            Check.NotNull(reason, nameof(reason));

            // The location's servers come from the WireGuardServers configuration section; an
            // empty list stops the attempt before any token is queried.
            var servers = await ServerCatalog.GetServersAsync(options.VirtualLocation, CancellationToken.None).ConfigureAwait(false);
            if (servers.Count == 0)
            {
                throw new VpnException($"No WireGuard server is known for the location '{options.VirtualLocation.Code}'.");
            }

            var token = await ApiClient.QueryVpnAuthenticationToken().ConfigureAwait(false);

            var credentials = new Credentials();
            credentials.Servers.AddRange(servers);
            var nodeDiscoveryResult = new WireguardVpnNodeDiscoveryResult(string.Empty, credentials);

            // This attempt always uses backend mode V2 and routes from configuration, and carries
            // the servers through the node discovery result built above.
            var parameters = new ConnectionAttemptCreationParameters(VpnBackendMode.V2, null, VpnRoutesSource.Configuration, nodeDiscoveryResult, new NetworkCredential(), token);
            // The prerequisites are marked as met because the parameters are built here.
            var prerequisites = new ConnectionAttemptPrerequisitesResult(true, parameters);

            var configuration = new WireGuardPartnerConnectionConfiguration(ServerCatalog, LibraryLoader, ConfigurationDiscoverer, prerequisites, nodeDiscoveryResult, new ConnectionDiagnostics());
            // BackendMode and RoutesSource are copied from the same parameters, so the attempt's
            // properties and its prerequisites agree; with V2 the partner protocol's ConnectAsync
            // takes the base path.
            configuration.LoadConfiguration(options, new VpnConnectionProperties(attemptID)
            {
                Reason = reason,
                BackendMode = parameters.BackendMode,
                RoutesSource = parameters.RoutesSource
            }, CancellationToken.None);

            return configuration;
        }

        /// <summary>
        /// Opens the session on the attempt's server, then starts the tunnel with the session's
        /// configuration and the attempt's token.
        /// </summary>
        public virtual async Task<IVpnConnection> ConnectAsync(
            [NotNull] IVpnConnectionAttemptInfo connectionAttemptInfo,
            [NotNull] IVpnConnectionLogConsumer connectionLogConsumer,
            [NotNull] IVpnOperationDurationTracker durationMeter,
            CancellationToken cancellationToken)
        {
            Check.NotNull(connectionAttemptInfo, nameof(connectionAttemptInfo));
            Check.NotNull(connectionLogConsumer, nameof(connectionLogConsumer));
            Check.NotNull(durationMeter, nameof(durationMeter));

            // Any other attempt type fails here with InvalidCastException, before anything is
            // started.
            var attempt = (WireGuardConnectionConfigurationBase)connectionAttemptInfo;
            ValidateBeforeConnect(attempt);

            // Declared outside the try so the finally can dispose it; it stays set until a
            // connection takes it over.
            WireguardSessionProviderBase session = null;
            try
            {
                // Throws NotSupportedException for attempts that are not partner configurations.
                session = WireguardSessionFactory.Create(attempt);

                durationMeter.TrackOperationStart("Native.Authenticate");
                await session.AuthenticateAsync(cancellationToken).ConfigureAwait(false);

                var serverConfiguration = session.ServerConfiguration;
                // Both paths are set before the connection is built, because ServiceName reads
                // ConfigFilePath.
                ServiceExePath = GetServiceExePath();
                ConfigFilePath = BuildConfigPath();

                // Without node discovery credentials the tunnel gets an empty Credentials; the
                // access token is the one the attempt carries.
                var parameters = new WireguardPartnerTunnelParameters
                {
                    Config = session.CreateConfig(),
                    EnablePreventIpLeak = attempt.Options.EnableIPLeakPrevention,
                    BlockLocalNetworks = !attempt.Options.LocalNetworkAccess,
                    EnableKillSwitch = attempt.Options.KillSwitch,
                    RouteViaVpnEnabled = attempt.Options.EnableRouteDomains,
                    Credentials = (attempt as WireGuardPartnerConnectionConfiguration)?.NodeDiscoveryResult?.Credentials ?? new Credentials(),
                    AccessToken = attempt.AuthorizationJwtToken
                };

                durationMeter.TrackOperationStart("Native.Start");
                SdkProvider.TunnelProvider.StartTunnel(parameters, cancellationToken);

                // From here the tunnel is running, so a failure or cancellation must stop it
                // before the error leaves this method.
                try
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    connectionLogConsumer.AddEntry(new VpnConnectionLogEntry(attempt.Domain.OriginalString,
                        IPAddress.TryParse(serverConfiguration.RemoteIP, out var address) ? address : IPAddress.Any,
                        serverConfiguration.RemotePort, 0, 0));

                    var connection = new WireGuardPartnerConnection(SdkProvider.TunnelProvider, SdkProvider.Notifications, attempt, session, serverConfiguration, FirewallRules, ServiceExePath, FeatureManager);
                    // Clearing the local hands the session to the connection, so the finally does
                    // not dispose it; on every failure path it is still set and gets disposed.
                    session = null;
                    return connection;
                }
                catch
                {
                    await SdkProvider.TunnelProvider.StopTunnelAsync(false).ConfigureAwait(false);
                    throw;
                }
            }
            catch (Exception exception)
            {
                Logger.Debug(exception, "Connecting WireGuard failed");
                throw;
            }
            finally
            {
                session?.Dispose();
                // Completed on success and failure alike, after any entry added above.
                connectionLogConsumer.Complete();
            }
        }

        /// <summary>
        /// Checks an attempt before it connects; does nothing by default.
        /// </summary>
        protected virtual void ValidateBeforeConnect(IVpnConnectionAttemptInfo connectionAttemptInfo)
        {
        }

        /// <summary>
        /// The feature switches the connection reads; set by protocols that have them.
        /// </summary>
        protected virtual Foundation.Sdk.Features.IFeatureManager FeatureManager => null;

        /// <summary>
        /// The tunnel service executable shipped beside the application.
        /// </summary>
        protected static string GetServiceExePath()
        {
            // Resolved against the application's base directory, not the working directory.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WireGuard", "wireguard.exe");
        }

        /// <summary>
        /// Where the tunnel's configuration is kept: the common application data folder of the
        /// product, one file per product.
        /// </summary>
        protected string BuildConfigPath()
        {
            // Folder and file are both named after PrimaryCanonicalName: with "Sample" the file is
            // CommonApplicationData\Sample\WireGuard\Sample.conf, with none it is
            // CommonApplicationData\Vpn\WireGuard\wg.conf, giving the service short name
            // Constant.TunSubDomain + "wg".
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ProductInstance.PrimaryCanonicalName ?? "Vpn", "WireGuard");
            return Path.Combine(folder, (ProductInstance.PrimaryCanonicalName ?? "wg") + ".conf");
        }
    }
}
