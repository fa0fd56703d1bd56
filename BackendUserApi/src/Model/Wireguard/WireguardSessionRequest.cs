/*
 * Internal body for a WireGuard session call; it matches the connect request except that
 * session_id takes the place of the client public key.
 */
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.Wireguard
{
    [DataContract]
    internal class WireguardSessionRequest
    {
        [DataMember(Name = "session_id")]
        internal string SessionId { get; set; }
        
        [DataMember(Name = "username")]
        internal string UserName { get; set; }
        
        [DataMember(Name = "password")]
        internal string Password { get; set; }
        
        [DataMember(Name = "access_token")]
        internal string AccessToken { get; set; }
    }
}
