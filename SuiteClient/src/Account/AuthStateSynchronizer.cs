/*
 * Publishes the current authentication state to three shared value providers from the catalog: the
 * whole state, its access token, and the subscription's premium flag wrapped in Bool. Initialize
 * subscribes to AuthStateChanged and then fills all three from the service's current state. Each
 * later change event writes them again in the same order, using the event payload. Dispose
 * detaches the handler, and after that the providers keep whatever was last written.
 */
using System;

using Foundation.Annotations;
using Foundation.Auth;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Composition;
using Suite.Common.Account;

namespace Suite.Client.Account
{
    internal sealed class AuthStateSynchronizer : IContainerScopeService, IDisposable
    {
        private readonly IAuthStateService _authStateService;
        private readonly IIdentityService _identityService;

        private readonly IValueProvider<IAuthToken> _authTokenValueProvider;
        private readonly IValueProvider<Bool> _isPremiumValueProvider;
        private readonly IValueProvider<AuthState> _authStateValueProvider;

        public AuthStateSynchronizer(IAuthStateService authStateService,
            IValueProviderCatalog valueProviderCatalog,
            IIdentityService identityService)
        {
            Check.NotNull(authStateService, nameof(authStateService));
            Check.NotNull(valueProviderCatalog, nameof(valueProviderCatalog));
            Check.NotNull(identityService, nameof(identityService));

            _authStateService = authStateService;
            _identityService = identityService;

            // Keyed by the type name, unlike the two fixed string keys below.
            _authStateValueProvider = valueProviderCatalog.Get<AuthState>(nameof(AuthState));
            // Looked up under the keys the suite component registers them with.
            _authTokenValueProvider = valueProviderCatalog.Get<IAuthToken>("AuthToken");
            _isPremiumValueProvider = valueProviderCatalog.Get<Bool>("IsPremium");
        }

        public void Initialize()
        {
            // Subscribing before seeding means a change raised after this line still reaches the
            // providers through the handler.
            _authStateService.AuthStateChanged += HandleAuthStateChanged;

            _authStateValueProvider.TrySetValue(_authStateService.AuthState);
            _authTokenValueProvider.TrySetValue(_authStateService.AuthState.AccessToken);
            _isPremiumValueProvider.TrySetValue(new Bool(_authStateService.AuthState.Subscription.IsPremium));
        }

        public void Dispose() => _authStateService.AuthStateChanged -= HandleAuthStateChanged;

        private void HandleAuthStateChanged(object sender, Foundation.Common.ValueEventArgs<AuthStateChangedData> e)
        {
            // Uses the state carried by the event instead of re-reading the service, so all three
            // values come from one snapshot.
            var authState = e.Value.AuthState;

            _authStateValueProvider.TrySetValue(authState);
            _authTokenValueProvider.TrySetValue(authState.AccessToken);
            _isPremiumValueProvider.TrySetValue(new Bool(authState.Subscription.IsPremium));
        }
    }
}
