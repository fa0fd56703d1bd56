/*
 * Builds the endpoint URLs used for sign-in, sign-out, token refresh and dependent or family
 * masquerade. Each public method passes a fixed relative path to GetUrlAsync. GetUrlAsync asks the
 * platform resolver for the current configuration and resolves the path against the first entry of
 * its Domains list. Nothing is cached, so every call queries the resolver again and picks up
 * configuration changes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Foundation.AuraPlatform.Auth;
using Suite.Common.ServiceDiscovery.AuraPlatform;
using static Foundation.Annotations.Check;

namespace Suite.Service.AuraPlatform.Auth {
    internal sealed class SuiteAuthApiUrlsSource : IAuthApiUrlsSource {
        /* - Private Instance Data - */

        private readonly IAuraPlatformResolver _platformResolver;

        /* - Constructor(s) - */

        public SuiteAuthApiUrlsSource(
            IAuraPlatformResolver platformResolver
        ) {
            _platformResolver = NotNull(platformResolver, nameof(platformResolver));
        }

        /* - Public Methods - */

        public Task<Uri> GetSignInUrlAsync() =>
            GetUrlAsync("v1/AuraReauth/Reauth");

        public Task<Uri> GetBeginSignInUrlAsync() =>
            GetUrlAsync("Website/v1/Aura/Auth/Saml/BeginRelayState");

        public Task<Uri> GetContinueSignInUrlAsync() =>
            GetUrlAsync("v1/Aura/Auth/SignInWithRefreshToken");

        public Task<Uri> GetSignOutUrlAsync() =>
            GetUrlAsync("v1/Aura/Auth/SignOut");

        public Task<Uri> GetRefreshTokensUrlAsync() =>
            GetUrlAsync("v1/Aura/Auth/RefreshTokens");

        public Task<Uri> GetDependentListUrlAsync() =>
            GetUrlAsync("Multiverse/Auth/Dependents");

        public Task<Uri> GetDependentMasqueradeUrlAsync() =>
            GetUrlAsync("Multiverse/Auth/Masquerade");

        public Task<Uri> GetFamilyMemberListUrlAsync() =>
            GetUrlAsync("v1/AuraWeb/Family");

        public Task<Uri> GetFamilyMasqueradeUrlAsync() =>
            GetUrlAsync("v1/AuraWeb/MasqueradeToken");

        /* - internal methods - */

        private async Task<Uri> GetBaseUrlAsync() {
            var info = await
                _platformResolver
                    .GetAuraPlatformForCurrentConfigAsync()
                    .ConfigureAwait(false);

            // First() throws InvalidOperationException when Domains is empty, and the exception
            // surfaces through the returned task. When there are several domains, only the first
            // is ever used.
            return info.Domains.First();
        }

        private async Task<Uri> GetUrlAsync(string relativeUrl) {
            var baseUrl = await GetBaseUrlAsync().ConfigureAwait(false);
            return new Uri(baseUrl, relativeUrl);
        }
    }
}
