using Foundation.Auth;

namespace Suite.Common.Account
{
    /// <summary>
    /// Extensions that accept a null state, so callers need no separate null check.
    /// </summary>
    public static class AuthStateExtensions
    {
        /// <summary>
        /// Indicates whether the user is authenticated.
        /// </summary>
        public static bool IsAuthorized(this AuthState? authState)
        {
            // Only the access token decides the result; the refresh token and subscription are
            // ignored, and null counts as unauthorized.
            return authState is not null && !AuthToken.Invalid.Equals(authState.AccessToken);
        }
    }
}
