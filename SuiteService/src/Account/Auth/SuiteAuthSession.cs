/*
 * Holds one client's authentication session: sign-in, sign-out, email confirmation, state queries
 * and token refreshes. Each of these public operations, and every refresh raised by a trigger, is
 * put on one task queue instead of running directly, so the sessionState field is read and
 * replaced only from queued work. Every state change goes through UpdateSessionState, which stores
 * the state as JSON in the client's secure data container and then raises AuthStateChanged.
 * Initialize has to be called to subscribe to the refresh triggers and restore a stored session,
 * and disposal undoes the subscriptions. An alias written as "environment:alias" picks the
 * environment before the auth call is made.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Auth;
using Foundation.AuraPlatform;
using Foundation.AuraPlatform.Auth.Elite;
using Foundation.AuraPlatform.Auth.Exceptions;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Common.Data.Persistence;
using Foundation.Common.Serialization;
using Foundation.Common.Threading;
using Foundation.Common.Time;

using Suite.Common;
using Suite.Common.Account;
using Suite.Service.CredentialManager;
using Suite.Service.Settings;

using AccountInfo = Foundation.AuraPlatform.Auth.AccountInfo;

namespace Suite.Service.Account.Auth
{
    /// <summary>
    /// Used to store the session data.
    /// </summary>
    internal sealed partial class SuiteAuthSession : IDisposable, IAsyncDisposable
    {
        /// <summary>
        /// Raised by UpdateSessionState after the new state has been stored. It carries the client
        /// identity, the AuthState derived from the new state and the reason for the change.
        /// </summary>
        public event EventHandler<ValueEventArgs<AuthStateChangedData>>? AuthStateChanged;

        /// <summary>
        /// Only checks its arguments and wires up dependencies. No network work happens here, and
        /// the session stays Unauthorized until Initialize has restored it.
        /// </summary>
        public SuiteAuthSession(
            ClientIdentity clientIdentity,
            IAuthApi authApi,
            IBillingApi billingApi,
            IPhase1Session phase1Session,
            ICalendarTimeService calendarTimeService,
            IDeviceService deviceService,
            IAuthTokenDetailsProvider tokenDetailsProvider,
            IClientScopeStorageCatalog clientScopeStorageCatalog,
            IValueProviderCatalog valueProviderCatalog,
            IEnumerable<IRefreshAuthSessionTrigger> refreshAuthSessionTriggers,
            ISuiteUserAliasProcessor userAliasProcessor,
            ISuiteCredentialManagerInternal credentialManager,
            IAuthTokenDetailsProvider authTokenDetailsProvider,
            ISuiteEnvironmentControl environmentControl)
        {
            Check.NotNull(clientIdentity, nameof(clientIdentity));
            Check.NotNull(authApi, nameof(authApi));
            Check.NotNull(billingApi, nameof(billingApi));
            Check.NotNull(calendarTimeService, nameof(calendarTimeService));
            Check.NotNull(deviceService, nameof(deviceService));
            Check.NotNull(tokenDetailsProvider, nameof(tokenDetailsProvider));
            Check.NotNull(clientScopeStorageCatalog, nameof(clientScopeStorageCatalog));
            Check.NotNull(valueProviderCatalog, nameof(valueProviderCatalog));
            Check.NotNull(refreshAuthSessionTriggers, nameof(refreshAuthSessionTriggers));
            Check.NotNull(userAliasProcessor, nameof(userAliasProcessor));
            Check.NotNull(credentialManager, nameof(credentialManager));
            Check.NotNull(authTokenDetailsProvider, nameof(authTokenDetailsProvider));
            Check.NotNull(environmentControl, nameof(environmentControl));

            this.clientIdentity = clientIdentity;
            this.authApi = authApi;
            this.billingApi = billingApi;
            this.phase1Session = Check.NotNull(phase1Session, nameof(phase1Session));
            this.calendarTimeService = calendarTimeService;
            this.deviceService = deviceService;
            tokenDetailsProvider_ = tokenDetailsProvider;
            // The container is scoped to this client identity and is disposed by this class. It
            // holds the stored session state, user id, user email and environment name.
            clientScopeDataContainer = clientScopeStorageCatalog.GetClientScopeDataContainer(clientIdentity);
            // Flag that UpdateEnvironmentInternal sets so other code can see whether the Test
            // environment is selected.
            isTestEnvironmentProvider = valueProviderCatalog.Get<Bool>(Foundation.Sdk.SdkValueProvider.IsTestEnvironment);
            this.refreshAuthSessionTriggers = refreshAuthSessionTriggers;
            userAliasProcessor_ = userAliasProcessor;
            credentialManager_ = credentialManager;
            authTokenDetailsProvider_ = authTokenDetailsProvider;
            environmentControl_ = environmentControl;

            // DateTime.MinValue means no successful sign-in or refresh has been recorded, and
            // RefreshSessionTokensAsync then skips its 30-day forced logout check.
            lastRegisterTime = clientScopeDataContainer.CreateSecureValuable(nameof(lastRegisterTime), DateTime.MinValue);
            // The ownership token released in Dispose and DisposeAsync is the handle that ends
            // this queue's lifetime.
            initializeQueue = TaskQueueFactory.CreateWithLogging(nameof(SuiteAuthSession), out initializeQueueOwnershipToken);

            // GetAuthStateAsync reports this state until a restore or sign-in replaces it.
            sessionState = SessionState.Unauthorized;
        }

        /// <summary>
        /// The task is not returned, so callers cannot await the restore. Operations enqueued
        /// afterwards are placed on the same queue behind it.
        /// </summary>
        public void Initialize()
        {
            initializeQueue.WithOperationName(nameof(InitializeInternalAsync)).Enqueue(InitializeInternalAsync);
        }

        /// <summary>
        /// The handled auth failures do not throw here. They end up as an Unauthorized state with a
        /// reason, delivered through AuthStateChanged.
        /// </summary>
        public Task SignInAsync(string userAlias, SecureString password)
        {
            return initializeQueue.WithOperationName(nameof(SignInInternalAsync)).Enqueue(() => SignInInternalAsync(userAlias, password));
        }

        public Task SignOutAsync()
        {
            return initializeQueue.WithOperationName(nameof(SignOutInternalAsync)).Enqueue(SignOutInternalAsync);
        }

        public Task ConfirmEmailAsync(string userAlias, string code)
        {
            return initializeQueue.WithOperationName(nameof(ConfirmEmailInternalAsync)).Enqueue(() => ConfirmEmailInternalAsync(userAlias, code));
        }

        /// <summary>
        /// Queued rather than read directly, so the result reflects every operation enqueued before
        /// it.
        /// </summary>
        public Task<AuthState> GetAuthStateAsync()
        {
            return initializeQueue.WithOperationName(nameof(GetAuthStateAsync)).Enqueue(GetAuthStateInternal);
        }

        /// <summary>
        /// Runs outside the queue and leaves sessionState untouched. It only checks that the auth
        /// API accepts the pair and discards the account info it returns. An AuthApiException is
        /// logged and rethrown so the caller sees the failure.
        /// </summary>
        public async Task CheckCredentialsAsync(string email, string password)
        {
            log.Trace(nameof(CheckCredentialsAsync));

            try
            {
                // The SecureString copy is disposed when this scope ends, after the sign-in call
                // has finished.
                using var securePassword = new SecureString();

                Array.ForEach(password.ToArray(), securePassword.AppendChar);

                await authApi.SignInAsync(email, securePassword).ConfigureAwait(false);
            }
            catch (AuthApiException exception)
            {
                log.Error(exception);

                throw;
            }
        }

        public void Dispose()
        {
            // Interlocked.Exchange lets only the first call to Dispose or DisposeAsync, even a
            // concurrent one, see 0 and run the cleanup. Any later call sees 1 and does nothing.
            if (Interlocked.Exchange(ref disposeSignal, 1) == 0)
            {
                foreach (var refreshAuthSessionTrigger in refreshAuthSessionTriggers)
                {
                    refreshAuthSessionTrigger.Cleanup();

                    // Unsubscribing here stops triggers from enqueuing more refreshes once the
                    // queue ownership is released below.
                    refreshAuthSessionTrigger.TriggerRefreshAuthSession -= RefreshAuthSessionTriggered;
                }

                initializeQueueOwnershipToken.Dispose();
                clientScopeDataContainer.Dispose();
            }
        }

        /// <summary>
        /// Same once-only cleanup as Dispose, except the queue ownership token is disposed
        /// asynchronously.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            if (Interlocked.Exchange(ref disposeSignal, 1) == 0)
            {
                foreach (var refreshAuthSessionTrigger in refreshAuthSessionTriggers)
                {
                    refreshAuthSessionTrigger.Cleanup();

                    refreshAuthSessionTrigger.TriggerRefreshAuthSession -= RefreshAuthSessionTriggered;
                }

                await initializeQueueOwnershipToken.DisposeAsync().ConfigureAwait(false);

                clientScopeDataContainer.Dispose();
            }
        }

        #region Private Methods

        private async Task InitializeInternalAsync()
        {
            log.Trace(nameof(InitializeInternalAsync));

            foreach (var refreshAuthSessionTrigger in refreshAuthSessionTriggers)
            {
                // The handler is attached before the trigger is initialized, so a refresh the
                // trigger raises during its own Initialize is not missed.
                refreshAuthSessionTrigger.TriggerRefreshAuthSession += RefreshAuthSessionTriggered;

                refreshAuthSessionTrigger.Initialize();
            }

            // Restoring runs as part of the same queued operation, after every trigger is set up.
            await RestoreSessionAsync().ConfigureAwait(false);
        }

        private async Task SignInInternalAsync(string userAlias, SecureString password)
        {
            log.Trace(nameof(SignInInternalAsync));

            // Splits an "environment:alias" form. For example "Test:user" gives ["Test", "user"],
            // selecting environment "Test" with alias "user". Plain "user" gives one part and the
            // Default environment. Because empty entries are dropped, ":user" also gives one part,
            // so the Default environment is used and the alias stays ":user". In "a:b:c" the part
            // "c" is ignored.
            var aliasParts = userAlias.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

            if (aliasParts.Length > 1)
            {
                // The environment is stored and applied before the sign-in request, and it stays
                // changed even if the sign-in fails.
                UpdateEnvironment(new(aliasParts[0]));

                userAlias = aliasParts[1];
            }
            else
            {
                UpdateEnvironment(SuiteEnvironment.Default);
            }

            var result = await TrySignInAsync(userAlias, password).ConfigureAwait(false);

            // A failure replaces any existing session with Unauthorized, so a failed sign-in while
            // already signed in also ends the local session.
            if (!result.Success || (result.accountInfo == null))
            {
                UpdateSessionState(SessionState.Unauthorized, result.Reason);

                return;
            }

            var sessionTokens = result.accountInfo.Tokens;
            // The subscription email is the alias after any environment prefix has been removed.
            var subscriptionInfo = CreateSubscriptionInfo(result.accountInfo, userAlias);

            UpdateSessionState(new(sessionTokens, subscriptionInfo), Reason.Empty);

            // Starts the 30-day window that RefreshSessionTokensAsync checks when a refresh fails.
            lastRegisterTime.Value = DateTime.UtcNow;

            // Saved only after a successful sign-in, under the stripped alias.
            credentialManager_.SaveCredential(userAlias, password);
        }

        private async Task SignOutInternalAsync()
        {
            log.Trace(nameof(SignOutInternalAsync));

            try
            {
                // A failed remote sign-out is logged and does not stop the local sign-out below.
                await authApi.SignOutAsync(sessionState.SessionTokens.RefreshToken).ConfigureAwait(false);
            }
            catch (AuthApiException exception)
            {
                log.Error(exception);
            }

            try
            {
                // The email is read from the current access token, so this has to run before
                // UpdateSessionState replaces the state. A missing email claim is logged, and the
                // local sign-out still happens.
                credentialManager_.DeleteCredential(authTokenDetailsProvider_.GetUserEmail(GetAuthStateInternal().AccessToken));
            }
            catch (JwtClaimNotFoundException exception)
            {
                log.Error(exception);
            }

            UpdateSessionState(SessionState.Unauthorized, Reason.Empty);
        }

        private async Task ConfirmEmailInternalAsync(string userAlias, string code)
        {
            log.Trace(nameof(ConfirmEmailInternalAsync));

            // Parses the alias the same way as SignInInternalAsync. Only the code is sent to the
            // auth API, and the alias is used only as the subscription email.
            var aliasParts = userAlias.Split([':'], StringSplitOptions.RemoveEmptyEntries);

            if (aliasParts.Length > 1)
            {
                UpdateEnvironment(new(aliasParts[0]));

                userAlias = aliasParts[1];
            }
            else
            {
                UpdateEnvironment(SuiteEnvironment.Default);
            }

            var result = await TryConfirmEmailAsync(code).ConfigureAwait(false);

            if (!result.Success || (result.accountInfo == null))
            {
                UpdateSessionState(SessionState.Unauthorized, result.Reason);

                return;
            }

            var sessionTokens = result.accountInfo.Tokens;

            var subscriptionInfo = CreateSubscriptionInfo(result.accountInfo, userAlias);

            // Unlike sign-in, this neither records lastRegisterTime nor saves a credential. A
            // successful confirmation reports the EmailVerified reason.
            UpdateSessionState(new(sessionTokens, subscriptionInfo), AuthStateReason.EmailVerified);
        }

        private AuthState GetAuthStateInternal()
        {
            var authState = sessionState.ToAuthState();

            log.Trace(CultureInfo.InvariantCulture, "{0}(): {1} -> {2}", nameof(GetAuthStateInternal), nameof(authState), authState);

            return authState;
        }

        /// <summary>
        /// The parameter has the same name as the field, which is why the field is written through
        /// this. The state is assigned, stored, and only then announced. Because StoreSessionState
        /// logs and swallows its known errors, the event is raised even when storing failed.
        /// </summary>
        private void UpdateSessionState(SessionState sessionState, Reason reason)
        {
            this.sessionState = sessionState;

            StoreSessionState(this.sessionState);

            AuthStateChanged.SafeEmit(this, new(clientIdentity, this.sessionState.ToAuthState(), reason));
        }

        private void UpdateEnvironment(SuiteEnvironment suiteEnvironment)
        {
            // Stored under the key "suiteEnvironment", which is the parameter name. The result of
            // TryWrite is ignored, so the environment is applied even if the write fails.
            clientScopeDataContainer.TryWrite(nameof(suiteEnvironment), suiteEnvironment.Name);

            UpdateEnvironmentInternal(suiteEnvironment);
        }

        private void UpdateEnvironmentInternal(SuiteEnvironment suiteEnvironment)
        {
            environmentControl_.Environment = suiteEnvironment;

            // True only when the environment equals SuiteEnvironment.Test. Whether TrySetValue
            // succeeded is not checked.
            _ = isTestEnvironmentProvider.TrySetValue(new Bool(suiteEnvironment == SuiteEnvironment.Test));
        }

        /// <summary>
        /// Runs on whatever thread the trigger raises it from, so it only logs and enqueues. Every
        /// trigger firing enqueues its own refresh.
        /// </summary>
        private void RefreshAuthSessionTriggered(object? sender, RefreshAuthSessionTriggerEventArgs e)
        {
            log.Info(CultureInfo.InvariantCulture, $"{{0}} ({nameof(e.Reason)} = {{1}})", nameof(RefreshAuthSessionTriggered), e.Reason);

            initializeQueue.WithOperationName(nameof(RefreshSessionTokensAsync)).Enqueue(RefreshSessionTokensAsync);
        }

        private async Task RefreshSessionTokensAsync()
        {
            log.Info(nameof(RefreshSessionTokensAsync));

            var tokens = sessionState.SessionTokens;

            // With no valid tokens there is nothing to refresh, and the state is left as it is.
            if (tokens == SessionTokens.Invalid)
            {
                return;
            }

            // This call refreshes the tokens through the auth API and, on success, moves
            // lastRegisterTime to the current time.
            var result = await TryLoginWithCredentialsAsync(tokens).ConfigureAwait(false);

            if (result.success)
            {
                // A success with no account info or no tokens ends with SessionTokens.Invalid.
                // CreateSubscriptionInfo below gets the original, possibly null, account info and
                // then returns SubscriptionInfo.Unauthorized.
                var accountInfo = result.accountInfo ?? new AccountInfo();

                tokens = accountInfo.Tokens ?? SessionTokens.Invalid;
            }
            else
            {
                // Only an expired session signs the user out at once. Request, connection and
                // other errors keep the current session, unless the 30-day check below applies.
                if (result.reason == AuthStateReason.SessionExpired)
                {
                    UpdateSessionState(SessionState.Unauthorized, AuthStateReason.SessionExpired);
                }

                // Example: the last successful sign-in or refresh was 31 days ago and the refresh
                // now fails for lack of internet. 31 > 30, so the user is logged out. At 29 days
                // the session is kept. An expired session that is also past 30 days goes through
                // UpdateSessionState twice and raises two events.
                var timespan = lastRegisterTime.Value;

                if (timespan != DateTime.MinValue)
                {
                    var now = DateTime.UtcNow;

                    var days = (now - timespan).TotalDays;

                    if (days > 30.0)
                    {
                        log.Info("Forcing log out of the user at {timespan} (UTC)", timespan);

                        UpdateSessionState(SessionState.Unauthorized, AuthStateReason.SessionExpired);
                    }
                }

                return;
            }

            // Keeps the email of the current subscription, since a refresh carries no alias.
            var subscriptionInfo = CreateSubscriptionInfo(result.accountInfo, sessionState.Subscription.Email);

            UpdateSessionState(new(tokens, subscriptionInfo), Reason.Empty);
        }

        /// <summary>
        /// Reads the JSON stored under "sessionState". A missing entry, a null result or a
        /// SerializationException all fall back to Unauthorized and false. Other exceptions are not
        /// caught here.
        /// </summary>
        private bool TryRestoreSessionState(out SessionState sessionState)
        {
            log.Trace(nameof(TryRestoreSessionState));

            if (clientScopeDataContainer.TryReadSecure(nameof(sessionState), out string? sessionStateString))
            {
                try
                {
                    var restoredSessionState = ObjectFormatter.FromJson<SessionState>(sessionStateString);

                    if (restoredSessionState != null)
                    {
                        sessionState = restoredSessionState;

                        return true;
                    }
                }
                catch (SerializationException exception)
                {
                    log.Error(exception);
                }
            }

            sessionState = SessionState.Unauthorized;

            return false;
        }

        private async Task<SessionState> TryGetPhase1SessionState()
        {
            log.Trace(nameof(TryGetPhase1SessionState));

            // The token is looked up by the current environment name. This call sits outside the
            // try, so its exceptions reach the caller.
            var phase1Token = await phase1Session.GetPhase1Token(environmentControl_.Environment.Name);

            if (phase1Token != null)
            {
                try
                {
                    var eliteStatus = await phase1Session.TryRestorePhase1Session(phase1Token);

                    var sessionTokens = phase1Session.GetStatusTokens(eliteStatus);

                    // A restored phase-1 session takes its subscription state and term from the
                    // billing list, as a signed-in account does.
                    var (_, _, billingInfo) = await CreateSubscriptionInfoAsync(sessionTokens.AccessToken).ConfigureAwait(false);

                    var subscriptionInfo = new SubscriptionInfo
                    {
                        Email = eliteStatus.Login,
                        Name = string.Empty,
                        IsActive = billingInfo.IsActive,
                        IsPremium = billingInfo.IsPremium,
                        SubscriptionTermStart = billingInfo.SubscriptionTermStart,
                        SubscriptionTermEnd = billingInfo.SubscriptionTermEnd,
                        SubscriptionTermRenews = billingInfo.SubscriptionTermRenews,
                        PlanName = string.Empty,
                        Partners = []
                    };

                    return new(sessionTokens, subscriptionInfo);
                }
                catch (Exception exception)
                {
                    // Any error while restoring or fetching billing is logged by its message, and
                    // the method then returns the empty, invalid state below.
                    log.Error(exception.Message, CultureInfo.InvariantCulture);
                }
            }

            // Result when there is no phase-1 session: invalid tokens and a default
            // SubscriptionInfo.
            return new(SessionTokens.Invalid, new());
        }

        private void StoreSessionState(SessionState sessionState)
        {
            log.Trace(nameof(StoreSessionState));

            try
            {
                // The JSON is written first. If the user id or email claim is missing afterwards,
                // the session is still stored, but the stored id and email are not updated.
                var sessionStateString = ObjectFormatter.FormatToJson(sessionState);

                clientScopeDataContainer.WriteSecure(nameof(sessionState), sessionStateString);

                var userId = tokenDetailsProvider_.GetUserId(sessionState.SessionTokens.AccessToken);

                var userEmail = tokenDetailsProvider_.GetUserEmail(sessionState.SessionTokens.AccessToken);

                clientScopeDataContainer.WriteSecure(nameof(userId), userId);

                clientScopeDataContainer.WriteSecure(nameof(userEmail), userEmail);
            }
            catch (SerializationException exception)
            {
                log.Error(exception);
            }
            catch (DataAccessException exception)
            {
                log.Error(exception);
            }
            catch (JwtClaimNotFoundException exception)
            {
                log.Error(exception);
            }
        }

        private bool IsAccessTokenExpired(IAuthToken accessToken)
        {
            // The token's valid-to time is compared with the calendar time service, not the system
            // clock.
            var expiresAt = new DateTimeOffset(tokenDetailsProvider_.GetValidTo(accessToken));

            // Uses strictly greater, so a token whose current time equals its expiry still counts
            // as unexpired.
            return calendarTimeService.GetCurrent() > expiresAt;
        }

        /// <summary>
        /// Turns each caught auth exception into a false result with a matching reason, and a
        /// generic AuthApiException into OtherError. Exceptions of any other type propagate to the
        /// queued caller.
        /// </summary>
        private async Task<(bool Success, Reason Reason, IAccountInfo? accountInfo)> TrySignInAsync(string userAlias, SecureString password)
        {
            try
            {
                var accountInfo = await authApi.SignInAsync(userAlias, password).ConfigureAwait(false);

                return (true, Reason.Empty, accountInfo);
            }
            catch (InvalidCredentialsException exception)
            {
                log.Error(exception);

                return (false, AuthStateReason.InvalidCredentials, default);
            }
            catch (AuthRequestThrottledException exception)
            {
                log.Error(exception);

                return (false, AuthStateReason.AuthRequestThrottled, default);
            }
            catch (AccountLockedException exception)
            {
                log.Error(exception);

                return (false, AuthStateReason.AccountLocked, default);
            }
            catch (AuthApiRequestException exception)
            {
                log.Error(exception);

                return (false, AuthStateReason.RequestError, default);
            }
            catch (AuthApiInternetConnectionException exception)
            {
                log.Error(exception);

                return (false, AuthStateReason.NoInternetConnection, default);
            }
            catch (AuthApiException exception)
            {
                log.Error(exception);

                return (false, AuthStateReason.OtherError, default);
            }
        }

        /// <summary>
        /// Like TrySignInAsync, but it has an EmailNotVerified mapping and no NoInternetConnection
        /// mapping.
        /// </summary>
        private async Task<(bool Success, Reason Reason, IAccountInfo? accountInfo)> TryConfirmEmailAsync(string userAlias)
        {
            try
            {
                var accountInfo = await authApi.ConfirmEmailAsync(userAlias).ConfigureAwait(false);

                return (true, Reason.Empty, accountInfo);
            }
            catch (InvalidCredentialsException exception)
            {
                log.Error(exception);

                return (false, AuthStateReason.InvalidCredentials, default);
            }
            catch (AuthRequestThrottledException exception)
            {
                log.Error(exception);

                return (false, AuthStateReason.AuthRequestThrottled, default);
            }
            catch (AccountLockedException exception)
            {
                log.Error(exception);

                return (false, AuthStateReason.AccountLocked, default);
            }
            catch (AuthApiRequestException exception)
            {
                log.Error(exception);

                return (false, AuthStateReason.RequestError, default);
            }
            catch (AuthEmailNotVerifiedException exception)
            {
                log.Error(exception);

                return (false, AuthStateReason.EmailNotVerified, default);
            }
            catch (AuthApiException exception)
            {
                log.Error(exception);

                return (false, AuthStateReason.OtherError, default);
            }
        }

        private async Task<(bool success, Reason reason, IAccountInfo? accountInfo)> TryLoginWithCredentialsAsync(SessionTokens sessionTokens)
        {
            try
            {
                var accountInfo = await authApi.RefreshTokensAsync(sessionTokens).ConfigureAwait(false);

                // Counting from here, the 30-day window starts at the most recent successful
                // sign-in or refresh.
                lastRegisterTime.Value = DateTime.UtcNow;

                return (true, Reason.Empty, accountInfo);
            }
            catch (SessionTokensException exception)
            {
                log.Error(exception);

                return (false, AuthStateReason.SessionExpired, default);
            }
            catch (AuthApiRequestException exception)
            {
                log.Error(exception);

                return (false, AuthStateReason.RequestError, default);
            }
            catch (AuthApiException exception)
            {
                log.Error(exception);

                return (false, AuthStateReason.OtherError, default);
            }
            catch (AuthApiInternetConnectionException exception)
            {
                log.Error(exception);

                return (false, AuthStateReason.NoInternetConnection, default);
            }
        }

        /// <summary>
        /// Sends a device registration with the given access token. Aura request errors map to
        /// RequestError and other Aura errors to OtherError.
        /// </summary>
        private async Task<(bool success, Reason reason)> TryRegisterDeviceAsync(IAuthToken accessToken)
        {
            log.Trace(nameof(TryRegisterDeviceAsync));

            try
            {
                await deviceService.RegisterDeviceAsync(accessToken).ConfigureAwait(false);

                return (true, Reason.Empty);
            }
            catch (AuraApiRequestException exception)
            {
                log.Error(exception);

                return (false, AuthStateReason.RequestError);
            }
            catch (AuraApiException exception)
            {
                log.Error(exception);

                return (false, AuthStateReason.OtherError);
            }
        }

        private async Task<(bool success, Reason reason, SubscriptionInfo subscriptionInfo)> CreateSubscriptionInfoAsync(IAuthToken accessToken)
        {
            // The billing call is outside the try, so its errors propagate.
            // TryGetPhase1SessionState catches them.
            var subscriptions = await billingApi.SubscriptionListAsync(accessToken).ConfigureAwait(false);

            try
            {
                var email = tokenDetailsProvider_.GetUserEmail(accessToken);

                var partners = tokenDetailsProvider_.GetPartnersEntitlement(accessToken);

                // Sorting by IsActive descending puts active entries first, and OrderBy keeps the
                // original order among equals. For example [inactive A, active B, active C] yields
                // B, and [inactive A] yields A.
                var subscription = subscriptions.OrderByDescending(static x => x.IsActive).FirstOrDefault();

                if (subscription == null)
                {
                    // An empty list still yields a success, with an inactive subscription that
                    // carries the token's email and partners.
                    var subscriptionInfo = new SubscriptionInfo { Email = email, Name = string.Empty, IsActive = false, IsPremium = false, Partners = partners };

                    return (true, Reason.Empty, subscriptionInfo);
                }

                var si = new SubscriptionInfo
                {
                    Email = email,
                    Name = subscription.Name,
                    IsActive = subscription.IsActive,
                    IsPremium = subscription.IsActive,
                    SubscriptionTermStart = subscription.TermStart,
                    SubscriptionTermEnd = subscription.TermEnd,
                    SubscriptionTermRenews = subscription.TermRenews,
                    PlanName = string.Empty,
                    Partners = partners
                };

                return (true, Reason.Empty, si);
            }
            catch (JwtClaimNotFoundException exception)
            {
                log.Error(exception);

                // A missing email or partners claim is logged and still reported as success, with
                // a default SubscriptionInfo.
                return (true, Reason.Empty, new());
            }
        }

        private SubscriptionInfo CreateSubscriptionInfo(IAccountInfo? accountInfo, string email)
        {
            // A null account, or one without a subscription, maps to
            // SubscriptionInfo.Unauthorized.
            if (accountInfo is not { Subscription: not null })
            {
                return SubscriptionInfo.Unauthorized;
            }

            // The term start is fixed at DateTime.MinValue and renewal at true. Only the end date,
            // the active flag, the one-time payment and the cohort come from the account.
            var si = new SubscriptionInfo
            {
                Email = email,
                Name = string.Empty,
                IsActive = accountInfo.Subscription.IsActive,
                IsPremium = accountInfo.Subscription.IsActive,
                IsOneTimePayment = accountInfo.OneTimePayment,
                SubscriptionTermStart = DateTime.MinValue,
                SubscriptionTermEnd = accountInfo.Subscription.TermEnd,
                SubscriptionTermRenews = true,
                PlanName = string.Empty,
                Partners = [],
                Cohort = accountInfo.Cohort
            };

            return si;
        }

        #endregion

        private static readonly ILogger log = LogManager.GetCurrentClassLogger();

        private readonly ClientIdentity clientIdentity;
        private readonly IAuthApi authApi;
        private readonly ICalendarTimeService calendarTimeService;
        private readonly IDeviceService deviceService;
        private readonly IBillingApi billingApi;
        private readonly IPhase1Session phase1Session;
        /// <summary>
        /// Owned by this instance and disposed together with the queue ownership token.
        /// </summary>
        private readonly IDataContainer clientScopeDataContainer;
        private readonly IAuthTokenDetailsProvider tokenDetailsProvider_;
        private readonly IValueProvider<Bool> isTestEnvironmentProvider;
        private readonly ITaskQueue initializeQueue;
        private readonly ITaskQueueOwnershipToken initializeQueueOwnershipToken;
        private readonly IEnumerable<IRefreshAuthSessionTrigger> refreshAuthSessionTriggers;
        private readonly ISuiteUserAliasProcessor userAliasProcessor_;
        private readonly ISuiteCredentialManagerInternal credentialManager_;
        private readonly IAuthTokenDetailsProvider authTokenDetailsProvider_;
        private readonly ISuiteEnvironmentControl environmentControl_;
        /// <summary>
        /// Persisted in the secure client container, so the 30-day window counts across runs of the
        /// service.
        /// </summary>
        private readonly Valuable<DateTime> lastRegisterTime;

        /// <summary>
        /// Replaced only through UpdateSessionState in this file, and read by queued operations.
        /// </summary>
        private SessionState sessionState;
        /// <summary>
        /// 0 until the first Dispose or DisposeAsync, then 1 for good.
        /// </summary>
        private int disposeSignal;
    }
}
