using System.Runtime.Serialization;

namespace Foundation.Common.Rpc.Authentication.Vpn
{
    /// <summary>
    /// Asks the account backend for a token for the named audience.
    /// </summary>
    [DataContract]
    public sealed class EliteTokenRequest
    {
        [DataMember(Name = "audience")]
        public string Audience { get; set; }
    }

    [DataContract]
    public sealed class EliteToken
    {
        [DataMember(Name = "token")]
        public string Token { get; set; }
    }
}
