using System.Threading.Tasks;
using Foundation.Auth;
using Foundation.Common;
using Foundation.Common.Data.Persistence;
using Suite.Common;

namespace Suite.Service.Account.Auth
{
    internal sealed partial class SuiteAuthSession
    {
        /// <summary>
        /// Brings back the session stored for this client, else the one the phase-1 library holds,
        /// renews an expired access token and reads the subscription again from the billing list,
        /// so an ended subscription does not outlive the restart.
        /// </summary>
        private async Task RestoreSessionAsync()
        {
            log.Trace(nameof(RestoreSessionAsync));

            // The environment the session was signed in to applies before any call is made for it.
            if (clientScopeDataContainer.TryRead("suiteEnvironment", out string? environmentName) && !string.IsNullOrEmpty(environmentName))
            {
                UpdateEnvironmentInternal(new SuiteEnvironment(environmentName!));
            }

            if (!TryRestoreSessionState(out var restoredSessionState) || restoredSessionState.SessionTokens == SessionTokens.Invalid)
            {
                restoredSessionState = await TryGetPhase1SessionState().ConfigureAwait(false);
            }

            if (restoredSessionState.SessionTokens == SessionTokens.Invalid)
            {
                UpdateSessionState(SessionState.Unauthorized, Reason.Empty);

                return;
            }

            sessionState = restoredSessionState;

            // The refresh publishes the renewed session, or the signed-out one when the refresh
            // token is refused.
            if (IsAccessTokenExpired(sessionState.SessionTokens.AccessToken))
            {
                await RefreshSessionTokensAsync().ConfigureAwait(false);

                if (sessionState.SessionTokens == SessionTokens.Invalid)
                {
                    return;
                }
            }

            var (_, _, subscriptionInfo) = await CreateSubscriptionInfoAsync(sessionState.SessionTokens.AccessToken).ConfigureAwait(false);

            UpdateSessionState(new SessionState(sessionState.SessionTokens, subscriptionInfo), Reason.Empty);
        }
    }
}
