/*
 * Prepares the settings for a WireGuard partner connection attempt. The constructor checks its
 * inputs and loads the native library at once. LoadConfiguration must then be called to fill in
 * the options, server, credentials, domain, key pair and token from the prerequisites. Only after
 * that does IsInitialized become true.
 */
using System;
using System.Linq;
using System.Threading;
using Foundation.Annotations;
using Foundation.Backend.UnifiedSdk.NodeDiscovery;
using Foundation.ServiceDiscovery;
using Foundation.UnifiedAuthentication.Vpn;
using Foundation.Vpn.WireGuard.Tunnel;

namespace Foundation.Vpn.WireGuard
{
    internal class WireGuardPartnerConnectionConfiguration : WireGuardConnectionConfigurationBase
    {
        private readonly ILibraryLoader _libraryLoader;

        private readonly ConnectionAttemptPrerequisitesResult _prerequisites;

        private readonly VpnNodeDiscoveryResultBase _nodeDiscoveryResult;

        internal WireGuardPartnerConnectionConfiguration(WireGuardServerCatalog serverCatalog, ILibraryLoader libraryLoader, IConfigurationDiscoverer configurationDiscoverer, ConnectionAttemptPrerequisitesResult prerequisites, VpnNodeDiscoveryResultBase nodeDiscoveryResult, ConnectionDiagnostics connectionDiagnostics)
            : base(connectionDiagnostics)
        {
            Check.NotNull(serverCatalog, nameof(serverCatalog));
            Check.NotNull(libraryLoader, nameof(libraryLoader));
            Check.NotNull(configurationDiscoverer, nameof(configurationDiscoverer));
            Check.NotNull(prerequisites, nameof(prerequisites));
            _libraryLoader = libraryLoader;
            _prerequisites = prerequisites;
            _nodeDiscoveryResult = nodeDiscoveryResult;
            // The library is loaded at construction so that LoadConfiguration can check IsLoaded.
            // If the library is not loaded by then, no key pair is generated.
            _libraryLoader.Load();
        }

        public ConnectionAttemptPrerequisitesResult Prerequisites => _prerequisites;

        public VpnNodeDiscoveryResultBase NodeDiscoveryResult => _nodeDiscoveryResult;

        public ProvidedServer Server { get; private set; }

        public void LoadConfiguration(VpnOptions options, VpnConnectionProperties properties, CancellationToken token)
        {
            Options = options;
            Properties = properties;
            // The server comes from the prerequisites' parameters, not from the
            // nodeDiscoveryResult given to the constructor. If either is null, Server keeps its
            // previous value.
            VpnNodeDiscoveryResultBase result = Prerequisites.Parameters?.NodeDiscoveryResult;
            if (result != null)
            {
                // The result must be a WireguardVpnNodeDiscoveryResult, or the cast throws. Only
                // the first provided server is used, and an empty or null list sets Server to
                // null.
                Server = ((WireguardVpnNodeDiscoveryResult)result).ProvidedServers?.FirstOrDefault();
            }
            SetCredentials(Prerequisites.Parameters?.Credentials);
            // The domain is the server address under the https scheme, or default when there is no
            // server.
            SetDomain(Server == default ? default : new Uri("https://" + Server.Address));
            Configuration = new VpnServiceDiscoveryConfiguration { UnifiedSd = true };

            if (_libraryLoader.IsLoaded)
            {
                KeyPair = KeyPair.Generate();
            }

            SetAuthorizationJwtToken(Prerequisites.Parameters?.PartnerAccessToken);

            // The flag is set last, so it only turns true once every step above has run.
            IsInitialized = true;
        }
    }
}
