using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Tracking.AuraPlatform.Abstraction;

namespace Foundation.Tracking.AuraPlatform.Internal
{
    /// <summary>
    /// Posts each event record's JSON to the platform events address that the URL source gives.
    /// A refused or failed post drops the records (see <see cref="BackendApiException"/>).
    /// </summary>
    internal sealed class PlatformEventBackendApi : IPlatformEventBackendApi, IDisposable
    {
        private readonly IPlatformEventApiUrlsSource _urlsSource;
        private readonly HttpClient _httpClient;

        public PlatformEventBackendApi(IPlatformEventApiUrlsSource urlsSource, IPlatformEventApiHttpMessageHandlerFactory httpMessageHandlerFactory)
        {
            Check.NotNull(urlsSource, nameof(urlsSource));
            Check.NotNull(httpMessageHandlerFactory, nameof(httpMessageHandlerFactory));

            _urlsSource = urlsSource;
            // GetType() passes this class to the handler factory as the consumer type.
            _httpClient = new HttpClient(httpMessageHandlerFactory.Create(GetType()));
        }

        public void Dispose()
        {
            // Disposing the client also disposes the handler the factory made.
            _httpClient.Dispose();
        }

        public async Task SendReportAsync(IReadOnlyCollection<EventRecord> eventRecords)
        {
            Check.NotNull(eventRecords, nameof(eventRecords));

            // The address is fetched once per batch, so every record in the batch goes to the same
            // URL.
            var url = await _urlsSource.GetPlatformEventsUrlAsync().ConfigureAwait(false);

            // Records are posted one at a time. The first failure throws, so earlier records stay
            // sent and later ones are never tried.
            foreach (var record in eventRecords)
            {
                using var content = new ByteArrayContent(record.Data);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json") { CharSet = "utf-8" };

                try
                {
                    using var response = await _httpClient.PostAsync(url, content).ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        var body = response.Content != null
                            ? await response.Content.ReadAsStringAsync().ConfigureAwait(false)
                            : string.Empty;
                        // Any non-2xx status ends the batch, with the status code and the body
                        // text in the message.
                        throw new BackendApiException($"Failed to send event record: {(int)response.StatusCode} {body}");
                    }
                }
                catch (HttpRequestException exception)
                {
                    throw new BackendApiException("Failed to send event record due to HttpRequest error.", exception);
                }
            }
        }

        /// <summary>
        /// Every record can be sent.
        /// </summary>
        public void CheckCanSendReport(IReadOnlyCollection<EventRecord> eventRecords)
        {
            Check.NotNull(eventRecords, nameof(eventRecords));
        }
    }
}
