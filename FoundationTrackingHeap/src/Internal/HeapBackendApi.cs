/*
 * Sends a batch of event records to the Heap track endpoint as one JSON POST and turns failures
 * into BackendApiException. Each call builds a body holding the app id from the provider and the
 * dictionaries of the records. One HttpClient serves every call until Dispose. Report checks are
 * not offered by this backend.
 */
using Foundation.Annotations;
using Foundation.Common.Serialization;
using Foundation.Common.Web;
using Foundation.ServiceDiscovery;
using Foundation.Tracking.Heap.Abstraction;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Foundation.Tracking.Heap.Internal
{
	internal sealed class HeapBackendApi : IHeapBackendApi, IDisposable
	{
		private readonly IHeapApplicationIdProvider m_ApplicationIdProvider;
		// The platform backend setting points the track endpoint at that server instead.
		private static readonly Uri s_Endpoint = PlatformBackendSetting.TryGetUrl(out var backendUrl)
			? new Uri(backendUrl, "api/track")
			: new Uri("https://heapanalytics.com/api/track");
		private readonly HttpClient m_HttpClient;

		public HeapBackendApi(IHeapApplicationIdProvider applicationIdProvider)
		{
			Check.NotNull(applicationIdProvider, nameof(applicationIdProvider));
			m_ApplicationIdProvider = applicationIdProvider;
			// One client per instance is reused for every report and is released only by Dispose.
			m_HttpClient = new HttpClientBuilder()
				.Build();
		}

		public void Dispose()
		{
			m_HttpClient.Dispose();
		}

		public async Task SendReportAsync(IReadOnlyCollection<EventRecord> eventRecords)
		{
			Check.NotNull(eventRecords, nameof(eventRecords));

			using HttpRequestMessage? request = new HttpRequestMessageBuilder(HttpMethod.Post, s_Endpoint)
				.WithJsonContent(new Dictionary<string, object>
				{
					{ "app_id", m_ApplicationIdProvider.GetAppId() },
					{ "events", eventRecords.Select(x => x.ToDictionary()) }
				}.ToJson(true))
				.Build();

			// This outer catch maps only transport failures raised by SendAsync. A non-success
			// status is handled inside, with the response body added to the message.
			try
			{
				using HttpResponseMessage? response = await m_HttpClient.SendAsync(request)
					.ConfigureAwait(false);

				if (response.IsSuccessStatusCode)
				{
					return;
				}

				string errorMessage;

				// Reading the body is best-effort. Any failure other than disposal becomes the
				// message text, so the status error is still raised. ObjectDisposedException
				// propagates unchanged.
				try
				{
					errorMessage = await GetResponseContentAsync(response)
						.ConfigureAwait(false);
				}
				catch (Exception exception) when (exception is not ObjectDisposedException)
				{
					errorMessage = "Cannot get light payload. Reason: " + exception.Message;
				}

				try
				{
					// This point is reached only for an unsuccessful status, so the call always
					// throws here. Its exception is wrapped together with the body text.
					response.EnsureSuccessStatusCode();
				}
				catch (HttpRequestException exception)
				{
					throw new BackendApiException("Failed to send message. Reason: " + errorMessage, exception);
				}
			}
			catch (HttpRequestException exception)
			{
				throw new BackendApiException("Failed to send message due to HttpRequest error.", exception);
			}

			static async Task<string> GetResponseContentAsync(HttpResponseMessage response)
			{
				// A response without content yields a fixed placeholder instead of null.
				return response.Content != null
					? await response.Content.ReadAsStringAsync().ConfigureAwait(false)
					: "[empty content]";
			}
		}

		public void CheckCanSendReport(IReadOnlyCollection<EventRecord> eventRecords)
		{
			// This always throws, whatever records are passed.
			throw new BackendApiException("Not supported by HEAP.");
		}
	}
}
