/*
 * Holds what a WireGuard connect request needs: server URI, access token, user credentials, public
 * key and a read-only list of personal bridge node URIs. It has no ParamName or StringifyIncluded
 * markers and no ToString override, so none of its values reach the attribute-based string form
 * the other parameter types use.
 */
using Backend.UserApi.Mappers;
using System;
using System.Collections.ObjectModel;

namespace Backend.UserApi.Parameters
{
    public class WireguardConnectParams
    {
        public string AccessToken => _accessToken;

        public Uri Server => _server;

        public string PublicKey => _publicKey;

        public string UserName => _userName;

        public string Password => _password;

        public ReadOnlyCollection<Uri> PersonalBridgeNodes => _personalBridgeNodes;

        internal static WireguardConnectResponseMapper ResponseMapper => new WireguardConnectResponseMapper();
        
        #region requestTags
        private readonly string _accessToken = default;
        private readonly Uri _server = default;
        private readonly string _publicKey = default;
        private readonly string _userName = default;
        private readonly string _password = default;
        private readonly ReadOnlyCollection<Uri> _personalBridgeNodes = default;
        #endregion

        /// <summary>
        /// The parameter order differs from the field order: server comes first and the password
        /// arrives as pswd. Because the four strings are adjacent, swapping two of them still
        /// compiles.
        /// </summary>
        public WireguardConnectParams(
            Uri server, 
            string accessToken,
            string userName, 
            string pswd, 
            string publicKey,
            ReadOnlyCollection<Uri> personalBridgeNodes)
        {
            _accessToken = accessToken;
            _server = server;
            _publicKey = publicKey;
            _userName = userName;
            _password = pswd;
            _personalBridgeNodes = personalBridgeNodes;
        }
    }
}
