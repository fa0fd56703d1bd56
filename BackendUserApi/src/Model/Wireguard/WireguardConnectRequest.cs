/*
 * Internal body of a WireGuard connect request: the client public key plus user name, password and
 * access token under snake_case JSON keys.
 */
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.Wireguard
{
    [DataContract]
    internal class WireguardConnectRequest
    {
        [DataMember(Name = "client_public_key")]
        internal string ClientPublicKey { get; set; }
        
        [DataMember(Name = "username")]
        internal string UserName { get; set; }
        
        [DataMember(Name = "password")]
        internal string Password { get; set; }
        
        [DataMember(Name = "access_token")]
        internal string AccessToken { get; set; }
    }
}
