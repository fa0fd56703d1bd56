/*
 * Keeps two stored access tokens, a partner token and a service-discovery token, and hands them to
 * callers through two login interfaces. The partner login reuses the stored token when one is
 * present and otherwise asks the authentication service for a new one. The service-discovery login
 * first runs the partner login, then refreshes its own token when it is missing or near expiry,
 * sending the partner token to authenticate. Both tokens are looked up lazily in the
 * value-provider catalog and cached in fields. Every login and logout takes the same AsyncLock, so
 * token reads and writes do not interleave.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Common.Partner;
using Foundation.Common.Text;
using Foundation.Common.Threading;
using Foundation.ServiceDiscovery;
using Foundation.ServiceDiscovery.Unified.Authentication;
using Foundation.ServiceDiscovery.Unified.Configuration;
using Foundation.UnifiedAuthentication;
using NLog;
using Nito.AsyncEx;
using Foundation.UnifiedApi;
using UnifiedSDK.Tunnel.Model.Exceptions;
using IUnifiedSDAuthenticationService = Foundation.ServiceDiscovery.Unified.Authentication.IUnifiedSDAuthenticationService;
using IUnifiedSDAuthenticationStateService = Foundation.ServiceDiscovery.Unified.Authentication.IUnifiedSDAuthenticationStateService;

namespace Foundation.UnifiedAuthentication.State
{
    /// <summary>
    /// Both interfaces are implemented explicitly, so their Login and Logout methods are reachable
    /// only through an interface reference.
    /// </summary>
    internal sealed class UnifiedAuthenticationStateService :
        IUnifiedAuthenticationStateService,
        IUnifiedSDAuthenticationStateService,
        IDisposable
    {
        /// <summary>
        /// These reasons are passed to the authentication services: the first for the partner login
        /// run by service discovery, the other two chosen by GetReferenceReason.
        /// </summary>
        private static readonly Reason SdLoginReason = new Reason("UnifiedSDKAuthentication.Login", Reason.ReasonTrigger.Automatic);
        private static readonly Reason ExpiringTokenReason = new Reason("UnifiedSDKAuthentication.Update", Reason.ReasonTrigger.Automatic);
        private static readonly Reason MissingTokenReason = new Reason("UnifiedSDKAuthentication.ValidToken", Reason.ReasonTrigger.Automatic);
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// A single lock is shared by both interfaces, so a partner logout waits for a running
        /// service-discovery login and the reverse.
        /// </summary>
        private readonly AsyncLock _lock = new AsyncLock();

        private readonly IUnifiedAuthenticationService _unifiedAuthenticationService;
        private readonly IUnifiedSDAuthenticationService unifiedSDAuthenticationService;
        private readonly IValueProviderCatalog _valueProviderCatalog;
        private readonly IUnifiedSDAccessTokenSerializer _unifiedServiceDiscoveryAccessTokenSerializer;
        private readonly IConfigurationProvider _configurationProvider;
        /// <summary>
        /// Both valuables are null until the properties below first read them from the catalog.
        /// </summary>
        private IValuable<string?>? _partnerAccessToken;
        private IValuable<string?>? _unifiedSDAccessToken;

        public UnifiedAuthenticationStateService(
            IUnifiedAuthenticationService unifiedAuthenticationService,
            IValueProviderCatalog valueProviderCatalog,
            IUnifiedSDAuthenticationService unifiedSDAuthenticationService,
            IUnifiedSDAccessTokenSerializer unifiedServiceDiscoveryAccessTokenSerializer,
            IConfigurationProvider configurationProvider
            )
        {
            _unifiedAuthenticationService = Check.NotNull(unifiedAuthenticationService, nameof(unifiedAuthenticationService));
            _valueProviderCatalog = Check.NotNull(valueProviderCatalog, nameof(valueProviderCatalog));
            this.unifiedSDAuthenticationService = Check.NotNull(unifiedSDAuthenticationService, nameof(unifiedSDAuthenticationService));
            _unifiedServiceDiscoveryAccessTokenSerializer = Check.NotNull(unifiedServiceDiscoveryAccessTokenSerializer, nameof(unifiedServiceDiscoveryAccessTokenSerializer));
            this._configurationProvider = Check.NotNull(configurationProvider, nameof(configurationProvider));
        }

        private IValuable<string?> PartnerAccessTokenValuable
        {
            get
            {
                // The catalog lookup and ASCII check run once, and later reads reuse the cached
                // valuable; a missing catalog entry throws InvalidOperationException.
                if (_partnerAccessToken == null)
                {
                    _valueProviderCatalog
                        .Get<string?>(CommonPartnerValues.ACCESS_TOKEN)
                        .TryGetValuable(out IValuable<string?>? valuable);
                    _partnerAccessToken = valuable ?? throw new InvalidOperationException();
                    // The field is assigned before the check because clearing reads this property
                    // again, which then returns the cached value instead of repeating the lookup.
                    CheckTokenStringIsAscii(_partnerAccessToken);
                }

                return _partnerAccessToken;
            }
        }

        private IValuable<string?> UnifiedSDAccessTokenValuable
        {
            get
            {
                if (_unifiedSDAccessToken == null)
                {
                    _valueProviderCatalog
                        .Get<string?>(UnifiedSDPartnerValues.ACCESS_TOKEN)
                        .TryGetValuable(out IValuable<string?>? valuable);
                    _unifiedSDAccessToken = valuable ?? throw new InvalidOperationException();
                    CheckUnifiedSDAccessTokenStringIsAscii(_unifiedSDAccessToken);
                }

                return _unifiedSDAccessToken;
            }
        }
        private static bool IsAccessTokenEmpty(IValuable<string?> token)
        {
            var accessToken = token.Value;
            // Returns true for a null value or one that passes the printable-ASCII check; false
            // means the stored text is discarded by the callers below.
            return accessToken == null || AsciiValidator.IsStringAsciiPrintable(accessToken);
        }

        /// <summary>
        /// Expiry takes priority over a missing token, and with neither flag set it throws; the
        /// service-discovery login calls it only when one flag is true.
        /// </summary>
        private static Reason GetReferenceReason(bool accessTokenValuable, bool expired) => expired ?
                ExpiringTokenReason :
                (accessTokenValuable ? MissingTokenReason : throw new InvalidOperationException());
        
        /// <summary>
        /// Failing content clears both the partner and the service-discovery tokens, which may load
        /// the service-discovery valuable from the catalog for the first time.
        /// </summary>
        private void CheckTokenStringIsAscii(IValuable<string?> token)
        {
            if (!IsAccessTokenEmpty(token))
            {
                _logger.Warn("Access token non-ascii contents detected, clearing the token");
                ClearPartnerAccessToken();
                ClearUnifiedSDAccessToken();
            }
        }
        /// <summary>
        /// Only the service-discovery token is cleared here; the partner token is left untouched.
        /// </summary>
        private void CheckUnifiedSDAccessTokenStringIsAscii(IValuable<string?> token)
        {
            if (!IsAccessTokenEmpty(token))
            {
                _logger.Warn("Unified service discovery access token non-ascii contents detected, clearing all tokens");
                ClearUnifiedSDAccessToken();
            }
        }
        async Task<UnifiedAuthenticationState> IUnifiedAuthenticationStateService.Login(Reason reason, CancellationToken cancellationToken)
        {
            using (_lock.Lock())
            {
                try
                {
                    // A null or whitespace-only token counts as absent and triggers a fresh
                    // authentication, whose result is written back to the catalog valuable.
                    if (string.IsNullOrWhiteSpace(PartnerAccessTokenValuable.Value))
                    {
                        var result = await _unifiedAuthenticationService.Authenticate(reason).ConfigureAwait(false);
                        _logger.Trace("Received new access token");
                        PartnerAccessTokenValuable.Value = result.AccessToken;
                    }
                    else
                    {
                        _logger.Trace("Access token already exists, reusing it");
                    }
                }
                catch (BackendRequestException ex)
                {
                    // Backend and API failures are logged and swallowed, so the caller receives
                    // whatever token is stored, possibly an empty string, instead of an exception.
                    _logger.Error("Error while authenticating", ex);
                }
                catch (UnifiedApiException ex)
                {
                    _logger.Error("Error while authenticating", ex);
                }

                // A null stored token becomes an empty string in the returned state.
                return new UnifiedAuthenticationState(PartnerAccessTokenValuable.Value ?? string.Empty);
            }
        }

        private void ClearPartnerAccessToken()
        {
            // Only a non-empty value is overwritten, so the trace message appears only when
            // something was actually cleared.
            if (PartnerAccessTokenValuable != null && string.IsNullOrEmpty(PartnerAccessTokenValuable.Value) == false)
            {
                PartnerAccessTokenValuable.Value = null;
                _logger.Trace("Cleared state");
            }
        }
        /// <summary>
        /// Logging out of the partner session also drops the service-discovery token.
        /// </summary>
        Task IUnifiedAuthenticationStateService.Logout()
        {
            using (_lock.Lock())
            {
                ClearPartnerAccessToken();
                ClearUnifiedSDAccessToken();
                return Task.CompletedTask;
            }
        }
        public void Dispose() { } // the AsyncLock holds nothing to release

        /// <summary>
        /// True when the token expires within five minutes or has already expired; for example,
        /// expiry at 10:03 with the time now 10:00 gives 09:58 &lt;= 10:00, so the token is
        /// refreshed.
        /// </summary>
        private static bool ExpireInReasonableTimespan(UnifiedSDAccessTokenData e) => e.ExpirationTimeUtc - TimeSpan.FromMinutes(5) <= DateTime.UtcNow;

        async Task<string> IUnifiedSDAuthenticationStateService.Login(ServiceDiscoveryParameters parameters, CancellationToken cancellationToken)
        {
            // The partner login takes and releases the lock on its own; the AsyncLock is not
            // reentrant, so it has to finish before the lock below is taken.
            var authState = await ((IUnifiedAuthenticationStateService)this).Login(SdLoginReason, cancellationToken)
                .ConfigureAwait(false);
            using (_lock.Lock())
            {
                // An absent or unreadable stored value deserializes to null and is treated as
                // missing.
                var token = _unifiedServiceDiscoveryAccessTokenSerializer.TryDeserialize(UnifiedSDAccessTokenValuable.Value);
                var missing = token == null;
                var expiring = token != null && ExpireInReasonableTimespan(token);
                if (missing || expiring)
                {
                    var valuableConfiguration = _configurationProvider.GetConfiguration(parameters);
                    // A missing token yields MissingTokenReason and an expiring one
                    // ExpiringTokenReason.
                    var referenceReason = GetReferenceReason(missing, expiring);
                    // The partner token from the first step authenticates this request; if that
                    // login failed, it is an empty string.
                    var authenticationToken = await unifiedSDAuthenticationService.Authenticate(
                        valuableConfiguration.ApiEndpoint.Value,
                        authState.AccessToken,
                        referenceReason,
                        cancellationToken
                    );
                    _logger.Trace("Received new unified service discovery access token");
                    // The token and its expiry are stored together so that the next call can check
                    // expiry without asking the service.
                    UnifiedSDAccessTokenValuable.Value = _unifiedServiceDiscoveryAccessTokenSerializer.Serialize(
                        new(authenticationToken.AccessToken, authenticationToken.ExpirationTimeUtc)
                    );
                }
                else
                {
                    _logger.Trace("Unified service discovery access token valid, just using it");
                }

                // The token is read back from storage rather than taken from the response, and a
                // stored value that cannot be deserialized throws.
                var current = _unifiedServiceDiscoveryAccessTokenSerializer.TryDeserialize(UnifiedSDAccessTokenValuable.Value)
                    ?? throw new InvalidOperationException();
                return current.AccessToken;
            }
        }

        private void ClearUnifiedSDAccessToken()
        {
            // Nothing is written when no value is stored.
            if (UnifiedSDAccessTokenValuable != null && UnifiedSDAccessTokenValuable.Value != null)
            {
                UnifiedSDAccessTokenValuable.Value = null;
                _logger.Trace("Cleared unified service discovery state");
            }
        }
        /// <summary>
        /// Unlike the partner logout, this leaves the partner token in place.
        /// </summary>
        Task IUnifiedSDAuthenticationStateService.Logout()
        {
            using (_lock.Lock())
            {
                ClearUnifiedSDAccessToken();
                return Task.CompletedTask;
            }
        }
    }
}
