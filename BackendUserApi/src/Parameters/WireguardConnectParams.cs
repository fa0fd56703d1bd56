/*
 * Parameters for a WireGuard connect call: server address, access token, user name, password and
 * client public key, plus an optional pre-resolved IP address. All properties are read-only after
 * construction. Both overloads that take no IPAddress end with ResolvedServerAddress null.
 */
using System;
using System.Net;
using Backend.UserApi.Mappers;

namespace Backend.UserApi.Parameters
{
    public class WireguardConnectParams
    {
        public WireguardConnectParams(
            string server,
            string accessToken,
            string userName,
            string pswd,
            string publicKey
        )
        {
            AccessToken = accessToken;
            ServerAddress = server;
            PublicKey = publicKey;
            UserName = userName;
            Password = pswd;
            // Set to null explicitly, since this overload takes no resolved address.
            ResolvedServerAddress = null;
        }
        
        /// <summary>
        /// Same as the string overload, but stores ipaddress as ResolvedServerAddress; server is
        /// still kept as given.
        /// </summary>
        public WireguardConnectParams(
            string server,
            IPAddress ipaddress,
            string accessToken,
            string userName,
            string pswd,
            string publicKey
        )
        {
            AccessToken = accessToken;
            ServerAddress = server;
            PublicKey = publicKey;
            UserName = userName;
            Password = pswd;
            ResolvedServerAddress = ipaddress;
        }

        /// <summary>
        /// Overload for callers that hold the server as a URI; its authority (host and port) is the
        /// server address.
        /// </summary>
        public WireguardConnectParams(
            Uri server,
            string accessToken,
            string userName,
            string pswd,
            string publicKey
        )
            : this(server.Authority, accessToken, userName, pswd, publicKey)
        {
        }

        public string AccessToken { get; }
        public string ServerAddress { get; }
        public string PublicKey { get; }
        public string UserName { get; }
        public string Password { get; }
        public IPAddress ResolvedServerAddress { get; }
        
        
        /// <summary>
        /// Each read returns a new WireguardConnectResponseMapper.
        /// </summary>
        internal static WireguardConnectResponseMapper ResponseMapper => new WireguardConnectResponseMapper();
    }
}
