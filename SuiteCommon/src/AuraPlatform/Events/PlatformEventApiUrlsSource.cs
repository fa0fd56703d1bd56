/*
 * Finds the platform event API endpoint. On each call it resolves the platform for the current
 * configuration and joins that platform's first domain with a fixed API path.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Foundation.Annotations;
using Foundation.Tracking.AuraPlatform.Abstraction;
using Suite.Common.ServiceDiscovery.AuraPlatform;

namespace Suite.Common.AuraPlatform.Events
{
    internal sealed class PlatformEventApiUrlsSource : IPlatformEventApiUrlsSource
    {
        private readonly IAuraPlatformResolver  _platformResolver;

        public PlatformEventApiUrlsSource(IAuraPlatformResolver platformResolver)
        {
            _platformResolver = Check.NotNull(platformResolver, nameof(platformResolver));
        }

        public async Task<Uri> GetPlatformEventsUrlAsync()
        {
            // Nothing is cached, so every call resolves the platform again and picks up the
            // configuration current at that moment.
            var auraPlatformInfo = await _platformResolver.GetAuraPlatformForCurrentConfigAsync().ConfigureAwait(false);

            // First throws if Domains is empty. The leading slash makes the path absolute, so any
            // path on the domain is dropped: a domain with path /base/ still yields /api/Event/V1
            // on the same scheme, host and port.
            return new Uri(auraPlatformInfo.Domains.First(), "/api/Event/V1");
        }
    }
}
