/*
 * Downloads the package list as JSON from the URL that IPackageUrlsSource supplies and
 * deserializes it into Package objects. A single HttpClient is created in the constructor, reused
 * by every query and released in Dispose. If the caller cancels, the cancellation propagates
 * unchanged, while HTTP failures and other cancellations are logged and rethrown as
 * PackageManagerException.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Serialization;
using Foundation.Common.Web;
using Foundation.Composition;
using Microsoft.Extensions.Logging;

namespace Calvotor.PackageManager
{
  internal sealed class PackageListProvider : IPackageListProvider, IDisposable
  {
    private readonly ILogger m_logger;
    private readonly IPackageUrlsSource m_urlsSource;
    private readonly HttpClient m_httpClient;

    public PackageListProvider(ILogger<PackageListProvider> logger, IPackageUrlsSource urlsSource)
    {
      Check.NotNull(logger, nameof(logger));
      Check.NotNull(urlsSource, nameof(urlsSource));

      m_logger = logger;
      m_urlsSource = urlsSource;
      m_httpClient = new HttpClientBuilder().Build();
    }

    public async Task<IReadOnlyCollection<Package>> QueryPackageList(System.Threading.CancellationToken cancellationToken)
    {
      m_logger.LogTrace("Querying package list");

      Uri configUrl = await m_urlsSource.GetConfigUrlAsync().ConfigureAwait(false);

      using HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, configUrl);
      try
      {
        HttpResponseMessage response = await m_httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
        // A non-success status throws HttpRequestException here, which the second handler below
        // logs and wraps.
        response.EnsureSuccessStatusCode();

        string responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        // A null deserialization result becomes an empty array, so callers never receive null.
        Package[] packages = ObjectFormatter.FromJson<Package[]>(responseString) ?? Array.Empty<Package>();
        return packages;
      }
      catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
      {
        // This runs only when the caller's own token was cancelled. A TaskCanceledException raised
        // without that request skips this handler and is wrapped below.
        throw;
      }
      catch (Exception exception) when (exception is HttpRequestException or TaskCanceledException)
      {
        // Exceptions of other types, such as any thrown during deserialization, are not caught and
        // pass through unwrapped.
        m_logger.LogError(exception, "Failed to query package list");

        throw new PackageManagerException("Попытка найти пакет в списке успешно завершилась неудачей.", exception);
      }
    }

    public void Dispose()
    {
      m_httpClient.Dispose();
    }

  }
}
