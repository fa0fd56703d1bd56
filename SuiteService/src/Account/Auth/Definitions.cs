namespace Suite.Service.Account.Auth
{
    /// <summary>
    /// Keys of the shared values that carry the active account's auth state, its token and its
    /// premium flag; the platform clients read the token and the flag under these names.
    /// </summary>
    public static class Definitions
    {
        public const string AuthStateValue = Suite.Common.Account.AuthState.Key;

        public const string AuthTokenValue = "AuthToken";

        public const string IapProductValue = "IsPremium";

        /// <summary>The token the unified account API's calls carry (the VPN token, the subscription).</summary>
        public const string UnifiedApiTokenValue = "UnifiedApi.AuthorizationToken";
    }
}
