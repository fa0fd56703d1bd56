// Stand-in for the VPN SDK's login request and answer (UnifiedSDK.Core.RPC.Vpn).
using UnifiedSDK.Core.Model;

namespace UnifiedSDK.Core.RPC.Vpn
{
    public class LoginRequest
    {
        /// <summary>The token of the account the login is made for.</summary>
        public string Token { get; set; }

        /// <summary>The authentication method the token belongs to.</summary>
        public string Method { get; set; }

        public string TimeZone { get; set; }
    }

    public class LoginResponse : BackendResponse
    {
        public string AccessToken { get; set; }
    }
}
