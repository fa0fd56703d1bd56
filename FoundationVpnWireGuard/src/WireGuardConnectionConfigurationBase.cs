/*
 * Holds the data for one WireGuard connection attempt behind guards: most getters throw
 * InvalidOperationException until a derived class sets IsInitialized, and the domain,
 * authorization token and credential getters also throw VpnException while their backing field is
 * still null. Derived classes fill the fields through the protected setters and the SetDomain,
 * SetAuthorizationJwtToken and SetCredentials methods, and then set IsInitialized to true.
 * NetworkAdapter, Protocol, ProtocolVersion, IsInitialized and ConnectionDiagnostics have no guard
 * and can be read at any time, including before initialization.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using Foundation.Annotations;
using Foundation.Common.Networking;
using Foundation.Vpn.WireGuard.Tunnel;

namespace Foundation.Vpn.WireGuard
{
    abstract class WireGuardConnectionConfigurationBase : IVpnConnectionAttemptInfo
    {
        /// <summary>
        /// Diagnostics are mandatory and checked first. Because _networkAdapter is readonly and
        /// only this constructor assigns it, NetworkAdapter stays EmptyAdapter for the object's
        /// whole lifetime.
        /// </summary>
        public WireGuardConnectionConfigurationBase(ConnectionDiagnostics connectionDiagnostics)
        {
            Check.NotNull(connectionDiagnostics, nameof(connectionDiagnostics));

            _networkAdapter = NetworkAdapter.EmptyAdapter;
            ConnectionDiagnostics = connectionDiagnostics;
        }

        #region Properties

        VpnOptions _options;
        /// <inheritdoc cref="IVpnConnectionAttemptInfo.Options"/>
        public VpnOptions Options {
            // Guarded getter: reading before IsInitialized is true throws, even if the protected
            // setter has already stored a value.
            get { ThrowIfNotInitialized(); return _options; }
            protected set { _options = value; }
        }

        VpnConnectionProperties _properties;
        /// <inheritdoc cref="IVpnConnectionAttemptInfo.Properties"/>
        public VpnConnectionProperties Properties {
            get { ThrowIfNotInitialized(); return _properties; }
            protected set { _properties = value; }
        }

        /// <inheritdoc cref="IVpnConnectionAttemptInfo.Protocol"/>
        public string Protocol => Constants.VpnProtocol;

        VpnServiceDiscoveryConfiguration _configuration;
        /// <summary>
        /// Get the WireGuard configuration.
        /// </summary>
        public VpnServiceDiscoveryConfiguration Configuration {
            get { ThrowIfNotInitialized(); return _configuration; }
            protected set { _configuration = value; }
        }

        #region Domain

        Uri _domain;
        /// <summary>
        /// Gets the domain of the VPN endpoint (CWA host name).
        /// </summary>
        public Uri Domain {
            // The initialization check runs before the null check, so an uninitialized object
            // throws InvalidOperationException rather than VpnException. There is no setter; the
            // value comes only from SetDomain.
            get { ThrowIfNotInitialized();  return _domain ?? throw new VpnException("The domain is null."); }
        }

        #endregion

        #region Authorization JWT token

        string _authorizationJwtToken;
        /// <summary>
        /// Gets the authorization JWT token used to authenticate with CWA.
        /// </summary>
        public string AuthorizationJwtToken {
            // Same two-step guard as Domain; the value is supplied only through
            // SetAuthorizationJwtToken.
            get { ThrowIfNotInitialized();  return _authorizationJwtToken ?? throw new VpnException("The authorization token is null."); }
        }

        #endregion

        #region Network adapter

        readonly NetworkAdapter _networkAdapter;
        /// <inheritdoc cref="IVpnConnectionAttemptInfo.NetworkAdapter"/>
        public NetworkAdapter NetworkAdapter {
            // Unguarded, unlike the neighbouring properties, so it can be read before
            // initialization.
            get { return _networkAdapter; }
        }

        #endregion

        #region WireGuard configuration

        KeyPair _keyPair;
        /// <summary>
        /// Gets the key pair used for WireGuard.
        /// </summary>
        public KeyPair KeyPair {
            get { ThrowIfNotInitialized(); return _keyPair; }
            protected set { _keyPair = value; }
        }
        #region Protocol version

        string _protocolVersion;
        /// <inheritdoc cref="IVpnConnectionAttemptInfo.ProtocolVersion"/>
        public string ProtocolVersion { get { return _protocolVersion; } private set { _protocolVersion = value; } }

        #endregion

        #endregion

        #region Authentication credentials

        System.Net.NetworkCredential _credentials;
        /// <summary>
        /// Gets the authentication credentials used to connect to the VPN endpoint.
        /// </summary>
        public System.Net.NetworkCredential Credentials {
            // A null credential object throws VpnException instead of returning null. The value is
            // set only through SetCredentials.
            get { ThrowIfNotInitialized(); return _credentials ?? throw new VpnException("The authentication credentials are null."); }
        }

        #endregion

        /// <summary>
        /// The single switch behind every ThrowIfNotInitialized guard; only derived classes can set
        /// it.
        /// </summary>
        public bool IsInitialized { get; protected set; }


        #region Diagnostics & debugging

        ConnectionDiagnostics _connectionDiagnostics;
        public ConnectionDiagnostics ConnectionDiagnostics {
            get { return _connectionDiagnostics; }
            private set { _connectionDiagnostics = value; }
        }

        #endregion

        #endregion

        #region Functions

        /// <summary>
        /// Stores the value as given without validation; a null here surfaces later as a
        /// VpnException from AuthorizationJwtToken.
        /// </summary>
        protected void SetAuthorizationJwtToken(string value)
        {
            _authorizationJwtToken = value;
        }

        protected void SetCredentials(System.Net.NetworkCredential value)
        {
            _credentials = value;
        }

        protected void SetDomain(Uri value)
        {
            _domain = value;
        }

        /// <summary>
        /// Shared guard for the guarded getters; it checks only the flag, not whether the
        /// individual fields were filled.
        /// </summary>
        protected void ThrowIfNotInitialized()
        {
            if (IsInitialized == false)
                throw new InvalidOperationException("Method cannot be called unless the connection configuration has been initialized");
        }
        #endregion
    }
}
