/*
 * Builds the device register and unregister URLs by resolving fixed relative paths against the
 * current configuration. The base is the first entry of DeviceManagementDomains rather than the
 * general Domains list used for the auth and billing URLs.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Foundation.AuraPlatform.DeviceManagement;
using Suite.Common.ServiceDiscovery.AuraPlatform;
using static Foundation.Annotations.Check;

namespace Suite.Service.AuraPlatform.DeviceManagement
{
    internal sealed class DeviceManagementApiUrlsSource :
        IDeviceManagementApiUrlsSource
    {
        /* - Private Instance Data - */

        private readonly IAuraPlatformResolver _platformResolver;

        /* - Constructor(s) - */

        public DeviceManagementApiUrlsSource(
            IAuraPlatformResolver platformResolver
        )
        {
            _platformResolver = NotNull(platformResolver, nameof(platformResolver));
        }

        /* - Public Methods - */

        public Task<Uri> GetDeviceRegisterUrlAsync() =>
            GetUrlAsync("v1/Aura/Registry/Device/Register");

        public Task<Uri> GetDeviceUnregisterUrlAsync() =>
            GetUrlAsync("v1/Aura/Registry/Device/Unregister");

        /* - internal methods - */

        private async Task<Uri> GetBaseUrlAsync()
        {
            var info = await
                _platformResolver
                    .GetAuraPlatformForCurrentConfigAsync()
                    .ConfigureAwait(false);

            // Device endpoints come from their own domain list. If DeviceManagementDomains is
            // empty, First() throws InvalidOperationException, which surfaces through the returned
            // task.
            return info.DeviceManagementDomains.First();
        }

        private async Task<Uri> GetUrlAsync(string relativeUrl)
        {
            var baseUrl = await GetBaseUrlAsync().ConfigureAwait(false);
            return new Uri(baseUrl, relativeUrl);
        }
    }
}
