/*
 * Holds the settings for starting a Hydra tunnel, handed over through IStartHydraTunnelParameters.
 * Most properties simply read and write private fields, with no validation or defaults beyond the
 * C# ones (null, false). Some interface members are answered with fixed values instead of settable
 * state: the protocol is always UDP, and there is no fireshield config, no config patches, and no
 * applying of remote patches. The constructor creates an empty Credentials object, and the
 * interface password is read from it.
 */
using System.Collections.Generic;
using UnifiedSDK.Core.Model;
using UnifiedSDK.Tunnel.Model.Tunnel;
using UnifiedSDK.Tunnel.Model.Tunnel.Hydra.Config;
using Protocol = UnifiedSDK.Core.Model.Enums.Protocol;

namespace Foundation.Vpn.Hydra
{

    /// <summary>
    /// Tunnel parameters for Hydra partner API based integration
    /// </summary>
    internal class HydraPartnerTunnelParameters: IStartHydraTunnelParameters
    {
        #region Private Variables
        private UnifiedSDK.Tunnel.Model.Tunnel.Hydra.Config.HydraConfiguration _hydraConfiguration;
        private string _certificate;
        private IEnumerable<ProxyServer> _proxyServers;
        private AdapterConfiguration _adapterConfig;
        private string _logFilePath;
        private string _severity;
        private bool _enableKillSwitch;
        private bool _enablePreventIpLeak;
        private bool _blockLocalNetworks;
        private bool _routeViaVpnEnabled;
        private string _hash;
        private string _accessToken;
        #endregion

        #region Properties

        public UnifiedSDK.Tunnel.Model.Tunnel.Hydra.Config.HydraConfiguration HydraConfiguration { get => _hydraConfiguration; set => _hydraConfiguration = value; }
        public string Certificate { get => _certificate; set => _certificate = value; }
        public IEnumerable<ProxyServer> ProxyServers { get => _proxyServers; set => _proxyServers = value; }
        public AdapterConfiguration AdapterConfig { get => _adapterConfig; set => _adapterConfig = value; }
        public string LogFilePath { get => _logFilePath; set => _logFilePath = value; }
        public string Severity { get => _severity; set => _severity = value; }
        /// <summary>
        /// The constructor sets this to a fresh instance, but the setter accepts null, which would
        /// make the interface Password getter throw a NullReferenceException.
        /// </summary>
        public Credentials Credentials { get; set; }
        public bool EnableKillSwitch { get => _enableKillSwitch; set => _enableKillSwitch = value; }
        public bool EnablePreventIpLeak { get => _enablePreventIpLeak; set => _enablePreventIpLeak = value; }
        public bool BlockLocalNetworks { get => _blockLocalNetworks; set => _blockLocalNetworks = value; }
        public bool RouteViaVpnEnabled { get => _routeViaVpnEnabled; set => _routeViaVpnEnabled = value; }
        public string Hash { get => _hash; set => _hash = value; }

        public string AccessToken { get => _accessToken; set => _accessToken = value; }

        #endregion

        #region IStartHydraTunnelParameters

        /// <summary>
        /// This is an explicit interface member, so it is only visible through
        /// IStartHydraTunnelParameters, and it reads the current Credentials object each time.
        /// </summary>
        string IStartHydraTunnelParameters.Password => Credentials.UserPassword;

        /// <summary>
        /// This is fixed to UDP whatever the HydraConfiguration holds, so callers cannot choose a
        /// protocol through this class.
        /// </summary>
        Protocol IStartTunnelParameters.Protocol => Protocol.Udp;
        /// <summary>
        /// Null is returned here, meaning no fireshield config is given.
        /// </summary>
        string IStartHydraTunnelParameters.HydraFireshieldConfig => null;
        /// <summary>
        /// Null is returned here, not an empty sequence, so consumers must handle null when they
        /// enumerate patches.
        /// </summary>
        IEnumerable<string> IStartHydraTunnelParameters.ConfigPatches => null;
        bool IStartHydraTunnelParameters.ApplyRemoteConfigPatches => false;


        #endregion

        public HydraPartnerTunnelParameters()
        {
            // Credentials is created up front so that Password can be read before any caller
            // assigns credentials.
            Credentials = new Credentials();
        }

    }
}
