/*
 * Supplies the two antivirus API endpoints. On every call it resolves the platform for the current
 * configuration and joins a fixed path to its first antivirus domain, so a configuration change
 * takes effect on the next request.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.AuraPlatform.Antivirus;
using Suite.Common.ServiceDiscovery.AuraPlatform;

namespace Suite.Service.Av.AuraPlatform
{
    internal sealed class SuiteAntivirusApiUrlsSource : IAntivirusApiUrlsSource
    {
        private readonly IAuraPlatformResolver _platformResolver;

        public SuiteAntivirusApiUrlsSource(IAuraPlatformResolver platformResolver)
        {
            _platformResolver = Check.NotNull(platformResolver, nameof(platformResolver));
        }

        public Task<Uri> GetCacheScanUrlAsync()
        {
            return GetRelativeUrlAsync("/api/v2/hash/search");
        }

        public Task<Uri> GetUploadFileUrlAsync()
        {
            return GetRelativeUrlAsync("/api/v2/document/multiprocess/upload");
        }

        private async Task<Uri> GetRelativeUrlAsync(String relativeUrl)
        {
            var urls = (await _platformResolver.GetAuraPlatformForCurrentConfigAsync().ConfigureAwait(false))
                .AntivirusDomains;
            // Only the first domain is used, and First throws if the list is empty. The leading
            // slash replaces any path on the domain, so a base path of /base/ becomes
            // /api/v2/hash/search.
            var url = new Uri(urls.First(), relativeUrl);
            return url;
        }
    }
}
