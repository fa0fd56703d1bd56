/*
 * Parameters for a WireGuard session call: server address, access token, user name, password,
 * session id and an optional resolved IP address, all fixed at construction. In the Uri overload,
 * Uri.Authority keeps a non-default port after a colon but drops a scheme's default port. Two URIs
 * that differ only in that way therefore give different ServerAddress strings.
 */
using System;
using System.Net;
using Backend.UserApi.Mappers;

namespace Backend.UserApi.Parameters
{
    public class WireguardSessionParams
    {
        public WireguardSessionParams(
            string server,
            string accessToken,
            string userName,
            string pswd,
            string sessionId,
            IPAddress resolvedServerAddress
        )
        {
            ServerAddress = server;
            AccessToken = accessToken;
            UserName = userName;
            Password = pswd;
            SessionId = sessionId;
            // May be null; the Uri overload always passes null here.
            ResolvedServerAddress = resolvedServerAddress;
        }

        /// <summary>
        /// Overload for callers that hold the server as a URI and no resolved address; the URI's
        /// authority (host and port) is the server address.
        /// </summary>
        public WireguardSessionParams(
            Uri server,
            string accessToken,
            string userName,
            string pswd,
            string sessionId
        )
            : this(server.Authority, accessToken, userName, pswd, sessionId, null)
        {
        }

        public string AccessToken { get; }
        public string ServerAddress { get; }
        public string SessionId { get; }
        public string UserName { get; }
        public string Password { get; }
        public IPAddress ResolvedServerAddress { get; }
        
        /// <summary>
        /// The mapper here is WireguardUpdateResponseMapper, and a new one is built on each read.
        /// </summary>
        internal static WireguardUpdateResponseMapper ResponseMapper => new WireguardUpdateResponseMapper();
    }
}
