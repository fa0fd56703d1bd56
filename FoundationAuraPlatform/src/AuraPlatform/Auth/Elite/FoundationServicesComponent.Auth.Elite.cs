/*
 * Adapts the Elite backend to IAuthApi. Sign-in, email confirmation and token refresh each run a
 * blocking backend call on the thread pool. A failed call becomes an auth exception built from the
 * backend's last error text, and a successful EliteStatus is mapped into an AccountInfo. The token
 * mapping also writes the returned elite token back into the backend, so after any success the
 * backend holds the latest token. Sign-out completes without contacting the backend.
 */
using Foundation.AuraPlatform.Billing;
using Foundation.Auth;
using Foundation.Common;
using Microsoft.Extensions.Logging;
using System;
using System.Net;
using System.Security;
using System.Threading.Tasks;

namespace Foundation.AuraPlatform.Auth.Elite
{
    internal class EliteBackendAuthAdapter : IAuthApi
    {
        private readonly IEliteBackend _elite;
        private readonly SimpleFlowAuthApi _authApi;
        private readonly Common.Data.Persistence.IDataContainer _dataContainer;
        private readonly ILogger _logger;
        public EliteBackendAuthAdapter(ILogger<EliteBackendAuthAdapter> logger, IEliteBackend eliteBackend, SimpleFlowAuthApi simpleFlowAuthApi, Common.Data.Persistence.IDataContainer dataContainer)
        {
            _elite = eliteBackend;
            _authApi = simpleFlowAuthApi;
            _dataContainer = dataContainer;
            _logger = logger;
        }

        public async Task<IAccountInfo> SignInAsync(string userAlias, SecureString password)
        {
            // Task.Run keeps the synchronous Login off the caller's thread, and
            // ConfigureAwait(false) avoids resuming on a captured context. NetworkCredential turns
            // the SecureString into the plain string that Login receives.
            var (ok, elite) = await System.Threading.Tasks.Task.Run(() => _elite.Login(userAlias, new NetworkCredential(string.Empty, password).Password)).ConfigureAwait(false);
            if (!ok)
            {
                var err = _elite.LastErrorDescription();
                // Only this message, compared case-insensitively, becomes the connection
                // exception. Any other failure becomes AuthApiException, using a fallback text
                // when the error is null or empty.
                if (string.Equals(err, "no internet connection", StringComparison.OrdinalIgnoreCase))
                {
                    throw new AuthApiInternetConnectionException(err);
                }
                throw new AuthApiException(!string.IsNullOrEmpty(err) ? err : "Elite login failed");
            }
            return new AccountInfo
            {
                Tokens = ToTokens(elite),
                Subscription = ToSubscription(elite),
                Cohort = ToCohort(elite),
                OneTimePayment = elite.Cohorts.OneTime
            };
        }

        public async Task<IAccountInfo> ConfirmEmailAsync(string userAlias)
        {
            // A failed confirmation always throws AuthEmailNotVerifiedException, whatever the
            // error text says.
            var (ok, elite) = await System.Threading.Tasks.Task.Run(() => _elite.ConfirmEmail(userAlias)).ConfigureAwait(false);
            if (!ok)
            {
                var err = _elite.LastErrorDescription();
                throw new AuthEmailNotVerifiedException(!string.IsNullOrEmpty(err) ? err : "Email confirmation failed");
            }
            return new AccountInfo
            {
                Tokens = ToTokens(elite),
                Subscription = ToSubscription(elite),
                Cohort = ToCohort(elite),
                OneTimePayment = elite.Cohorts.OneTime
            };
        }

        public Task SignOutAsync(IAuthToken refreshToken)
        {
            // Returns an already completed task; the refresh token is ignored.
            return System.Threading.Tasks.Task.CompletedTask;
        }

        public async Task<IAccountInfo> RefreshTokensAsync(SessionTokens sessionTokens)
        {
            var (ok, elite) = await System.Threading.Tasks.Task.Run(() =>
            {
                // The session's elite token is set on the backend before the refresh token is
                // sent. Both steps run in the same background task, in that order.
                var tok = AuthTokenExtensions.ToAuthToken(sessionTokens.EliteToken).Value;
                _elite.SetToken(tok);
                return _elite.TokenRefresh(AuthTokenExtensions.ToAuthToken(sessionTokens.RefreshToken).Value);
            }).ConfigureAwait(false);
            if (!ok)
            {
                var err = _elite.LastErrorDescription();
                throw new AuthApiException(!string.IsNullOrEmpty(err) ? err : "Token refresh failed");
            }
            return new AccountInfo
            {
                Tokens = ToTokens(elite),
                Subscription = ToSubscription(elite),
                Cohort = ToCohort(elite),
                OneTimePayment = elite.Cohorts.OneTime
            };
        }

        /// <summary>
        /// Not static because it has a side effect: it sets the returned elite token on the
        /// backend. The tokens are passed in the order elite token, JWT, JWT refresh.
        /// </summary>
        private SessionTokens ToTokens(EliteStatus e)
        {
            _elite.SetToken(e.Tokens.EliteToken);
            return new SessionTokens(new AuraAuthToken(e.Tokens.EliteToken), new AuraAuthToken(e.Tokens.JWT), new AuraAuthToken(e.Tokens.JWTRefresh));
        }

        private static Subscription ToSubscription(EliteStatus e)
        {
            // ExpTime is read as Unix seconds. For example, 86400 gives one day after the epoch,
            // and the default of zero gives the epoch itself.
            var dt = DateTimeOffset.FromUnixTimeSeconds((long)e.Subscription.ExpTime);
            // An active subscription gets an empty status, and an inactive one gets "inactive".
            return new Subscription
            {
                TermEnd = dt.UtcDateTime,
                Status = e.Subscription.IsActive ? string.Empty : "inactive"
            };
        }

        private static Cohort ToCohort(EliteStatus e)
        {
            // If both KL and Tornetor are true, the result is KL. If neither is true, the result
            // is None.
            return e.Cohorts.KL ? Foundation.Auth.Cohort.KL : e.Cohorts.Tornetor ? Foundation.Auth.Cohort.Tornetor : Foundation.Auth.Cohort.None;
        }

        public Task<IDependentUser[]> DependentListAsync(IAuthToken accessToken, string parentUserId, string subscription)
        {
            throw new NotImplementedException();
        }

        public Task<SessionTokens> DependentMasqueradeAsync(IAuthToken accessToken, string parentUserId, string dependentUserId)
        {
            throw new NotImplementedException();
        }

        public Task<IFamilyMember[]> FamilyMemberListAsync(IAuthToken accessToken, string parentUserId)
        {
            throw new NotImplementedException();
        }

        public Task<SessionTokens> FamilyMasqueradeAsync(IAuthToken accessToken, string parentUserId, string memberId)
        {
            throw new NotImplementedException();
        }
    }

}
