using System;

namespace Foundation.Common.Rpc.Authentication.Partner
{
    /// <summary>
    /// How a partner login proves the account: with an OAuth token or with the account's session tokens.
    /// </summary>
    public enum PartnerAuthenticationMethod
    {
        OAuth,
        SessionTokens
    }

    public static class PartnerAuthenticationMethodExtensions
    {
        /// <summary>
        /// The method's name as the partner backend takes it.
        /// </summary>
        public static string GetAuthenticationString(this PartnerAuthenticationMethod method)
        {
            switch (method)
            {
                case PartnerAuthenticationMethod.OAuth: return "oauth";
                case PartnerAuthenticationMethod.SessionTokens: return "session_tokens";
                default: throw new ArgumentOutOfRangeException(nameof(method), method, null);
            }
        }
    }

    /// <summary>
    /// What a partner login is made with.
    /// </summary>
    public sealed class PartnerAuthenticationParameters
    {
        public string AccessToken { get; set; }

        public PartnerAuthenticationMethod AuthenticationMethod { get; set; }
    }

    public sealed class PartnerAuthenticationResult
    {
        public string AccessToken { get; set; }
    }
}
