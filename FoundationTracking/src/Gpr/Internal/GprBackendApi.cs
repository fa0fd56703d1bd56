using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Tracking.Gpr.Abstraction;

namespace Foundation.Tracking.Gpr.Internal
{
    /// <summary>
    /// Posts a batch of event records as one JSON array to the report address. Any failure keeps
    /// the batch for a later send; an unreachable or failing server also moves on to the next
    /// address.
    /// </summary>
    internal sealed class GprBackendApi : IGprBackendApi, IDisposable
    {
        private readonly IGprBackendUrls _backendUrls;
        private readonly HttpClient _httpClient = new HttpClient();

        public GprBackendApi(IGprBackendUrls backendUrls)
        {
            _backendUrls = Check.NotNull(backendUrls, nameof(backendUrls));
        }

        public void Dispose()
        {
            _httpClient.Dispose();
        }

        public async Task SendReportAsync(IReadOnlyCollection<EventRecord> eventRecords)
        {
            Check.NotNull(eventRecords, nameof(eventRecords));

            var body = "[" + string.Join(",", eventRecords.Select(record => Encoding.UTF8.GetString(record.Data))) + "]";
            using var content = new StringContent(body, Encoding.UTF8);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json") { CharSet = "utf-8" };

            var url = await _backendUrls.GetReportUrlAsync().ConfigureAwait(false);
            try
            {
                using var response = await _httpClient.PostAsync(url, content).ConfigureAwait(false);
                var status = (int)response.StatusCode;
                if (status >= 400 && status < 500)
                {
                    throw new BackendApiException($"Event records refused: {status}.");
                }

                response.EnsureSuccessStatusCode();
            }
            catch (HttpRequestException exception)
            {
                _backendUrls.Cycle();
                throw new BackendApiException("Event records not sent: " + exception.Message, exception);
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
