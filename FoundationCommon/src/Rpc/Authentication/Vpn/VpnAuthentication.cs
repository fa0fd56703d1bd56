using System.Runtime.Serialization;

namespace Foundation.Common.Rpc.Authentication.Vpn
{
    /// <summary>
    /// How the account the VPN token was issued for signed in. The sign-in's tracking names the
    /// two ways Default and Password; the partner login that takes the token names them
    /// SessionTokens and OAuth.
    /// </summary>
    public enum VpnAuthenticationMethod
    {
        Default,
        Password,
        OAuth = Password,
        SessionTokens = Default
    }

    public enum VpnAuthenticationTokenType
    {
        JWT
    }

    /// <summary>
    /// The VPN token of the account and how the account signed in.
    /// </summary>
    [DataContract]
    public sealed class VpnAuthenticationResult
    {
        [DataMember(Name = "jwt")]
        public string Jwt { get; set; }

        [DataMember(Name = "authentication_method")]
        public VpnAuthenticationMethod AuthenticationMethod { get; set; }
    }
}
