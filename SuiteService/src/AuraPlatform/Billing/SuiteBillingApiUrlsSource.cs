/*
 * Builds billing endpoint URLs for the subscription list, the plan id and the dependent list. It
 * resolves fixed relative paths against the first domain the platform resolver reports for the
 * current configuration. Each call queries the resolver again, so no base URL is held between
 * calls.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Foundation.AuraPlatform.Billing;
using Suite.Common.ServiceDiscovery.AuraPlatform;
using static Foundation.Annotations.Check;

namespace Suite.Service.AuraPlatform.Billing
{
    internal sealed class SuiteBillingApiUrlsSource :
        IBillingApiUrlsSource
    {
        /* - Private Instance Data - */

        private readonly IAuraPlatformResolver _platformResolver;

        /* - Constructor(s) - */

        public SuiteBillingApiUrlsSource(
            IAuraPlatformResolver platformResolver
        )
        {
            _platformResolver = NotNull(platformResolver, nameof(platformResolver));
        }

        /* - Public Methods - */

        public Task<Uri> GetSubscriptionListUrlAsync() =>
            GetUrlAsync("v1/Aura/Billing/GetSubscriptions");

        public Task<Uri> GetPlanUrlAsync() =>
            GetUrlAsync("v1/Aura/Billing/GetPlanId");

        public Task<Uri> GetDependentListUrlAsync() =>
            GetUrlAsync("dependent-list-path");

        /* - internal/private methods - */

        private async Task<Uri> GetBaseUrlAsync()
        {
            var info = await
                _platformResolver
                    .GetAuraPlatformForCurrentConfigAsync()
                    .ConfigureAwait(false);

            // An empty Domains list makes First() throw InvalidOperationException, which the
            // caller sees when awaiting the task. Any domains after the first are ignored.
            return info.Domains.First();
        }

        private async Task<Uri> GetUrlAsync(string relativeUrl)
        {
            var baseUrl = await GetBaseUrlAsync().ConfigureAwait(false);
            // The base URL's path is kept only up to its last slash, so a base without a trailing
            // slash loses its final segment when the relative path is appended.
            return new Uri(baseUrl, relativeUrl);
        }
    }
}
