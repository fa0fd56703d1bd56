/*
 * Maps a session state to an AuthState, turning the unauthorized sentinel into
 * AuthState.Unauthorized.
 */
using Suite.Common.Account;
using JetBrains.Annotations;

namespace Suite.Service.Account.Auth
{
    internal static class SessionStateExtensions
    {
        [Pure]
        public static AuthState ToAuthState(this SessionState sessionState)
        {
            // Record value equality, so any state with the sentinel's values returns the shared
            // unauthorized AuthState instead of a new one.
            if (sessionState == SessionState.Unauthorized)
            {
                return AuthState.Unauthorized;
            }

            var tokens = sessionState.SessionTokens;
            return new AuthState(tokens.AccessToken, tokens.RefreshToken, sessionState.Subscription);
        }
    }
}
