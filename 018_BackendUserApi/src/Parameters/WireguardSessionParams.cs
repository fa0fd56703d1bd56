/*
 * Holds the server URI, access token, credentials and session id for a WireGuard session update,
 * all fixed at construction and exposed only through getters. Like the connect parameters, it has
 * no attribute markers and no ToString override.
 */
using Backend.UserApi.Mappers;
using Newtonsoft.Json;
using System;

namespace Backend.UserApi.Parameters
{
    public class WireguardSessionParams
    {
        public string AccessToken => _accessToken;

        public Uri Server => _server;

        public string SessionId => _sessionId;

        public string UserName => _userName;

        public string Password => _password;

        /// <summary>
        /// Returns a new update mapper each time it is read.
        /// </summary>
        internal static WireguardUpdateResponseMapper ResponseMapper => new WireguardUpdateResponseMapper();
        #region requestTags
        private readonly string _accessToken = default;
        private readonly Uri _server = default;
        private readonly string _sessionId = default;
        private readonly string _userName = default;
        private readonly string _password = default;
        #endregion

        /// <summary>
        /// The four string parameters sit side by side, so arguments must follow this order:
        /// accessToken, userName, pswd, then sessionId.
        /// </summary>
        public WireguardSessionParams(
            Uri server, 
            string accessToken,
            string userName, 
            string pswd, 
            string sessionId)
        {
            _server = server;
            _accessToken = accessToken;
            _userName = userName;
            _password = pswd;
            _sessionId = sessionId;
        }
    }
}
