/*
 * Builds Profile Api URLs by resolving the Aura platform for the current configuration on each
 * call, taking its first domain as base and joining a relative path onto it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.ServiceDiscovery;
using Suite.Common.ServiceDiscovery.AuraPlatform;

namespace Suite.Service.AuraPlatform.Profile;

internal sealed class ProfileUrlsSource : IProfileUrlsSource {
  private readonly IAuraPlatformResolver _platformResolver;

  public ProfileUrlsSource(IAuraPlatformResolver platformResolver) {
    _platformResolver = Check.NotNull(platformResolver);
  }

  public Task<Uri> GetProfileUrlAsync(string userId) {
    return GetUrlAsync("m3/user/profile");
  } // GetProfileUrlAsync

  private async Task<Uri> GetBaseUrlAsync() {
    var info = await _platformResolver.GetAuraPlatformForCurrentConfigAsync().ConfigureAwait(false);
    // First throws InvalidOperationException when the platform lists no domains.
    return info.Domains.First();
  }

  private async Task<Uri> GetUrlAsync(string relativeUrl) {
    var baseUrl = await GetBaseUrlAsync().ConfigureAwait(false);
    return new Uri(baseUrl, relativeUrl);
  } // GetUrlAsync
} // ProfileUrlsSource
