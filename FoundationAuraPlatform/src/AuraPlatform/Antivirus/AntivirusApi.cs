/*
 * Sends antivirus requests to the Aura platform over HTTP. One call posts file scan requests and
 * returns the results keyed by MD5 hash; the other posts upload requests and returns upload URLs
 * keyed by the property names of the returned JSON object. Both calls take the same path: copy the
 * input into a list, trace-log it, fetch the endpoint from the URL source, and build a POST with a
 * bearer token plus sub-product and version headers. They then send it through the base class and
 * wrap Aura API failures in antivirus exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Auth;
using Foundation.AuraPlatform.Antivirus.Dto;
using Foundation.Common;
using Foundation.Common.Extensions;
using Foundation.Common.Serialization;
using Foundation.Common.Web;
using Foundation.Sdk;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;

namespace Foundation.AuraPlatform.Antivirus
{
    /// <inheritdoc />
    internal sealed class AntivirusApi : AuraApiBase, IAntivirusApi
    {
        /// <summary>
        /// Supplies the sub-product name and version that are sent as headers on each request.
        /// </summary>
        private readonly IProductInstance _product;

        /// <summary>
        /// Endpoint URLs are requested from this source on every call and are not held by this
        /// class.
        /// </summary>
        private readonly IAntivirusApiUrlsSource _antivirusApiUrlsSource;

        private readonly ILogger<AntivirusApi> _logger;

        /// <summary>
        /// Initializes an instance of <see cref="AntivirusApi"/>
        /// </summary>
        /// <param name="product">
        /// Instance of the <see cref="IProductInstance"/> -- <b>cannot be null</b>
        /// </param>
        /// <param name="httpMessageHandlerFactory">
        /// Instance of the <see cref="IAntivirusHttpMessageHandlerFactory"/>
        /// </param>
        /// <param name="urlsSource">
        /// Instance of the <see cref="IAntivirusApiUrlsSource"/> -- <b>cannot be null</b>
        /// </param>
        /// <param name="logger">
        /// Instance of the <see cref="ILogger"/> -- <b>cannot be null</b>
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="product"/> is null
        /// - or -
        /// <paramref name="urlsSource"/> is null
        /// - or -
        /// <paramref name="logger"/> is null
        /// </exception>
        public AntivirusApi(
            IProductInstance product,
            IAntivirusHttpMessageHandlerFactory httpMessageHandlerFactory,
            IAntivirusApiUrlsSource urlsSource,
            ILogger<AntivirusApi> logger)
            : base(httpMessageHandlerFactory)
        {
            // The handler factory is handed straight to the base class and is not checked here.
            Check.NotNull(product, nameof(product));
            Check.NotNull(urlsSource, nameof(urlsSource));
            Check.NotNull(logger, nameof(logger));

            _product = product;
            _antivirusApiUrlsSource = urlsSource;
            _logger = logger;
        }

        /// <inheritdoc />
        public async Task<IReadOnlyDictionary<string, OnlineScanResponse>> OnlineScanAsync(
            IAuthToken accessToken,
            IEnumerable<OnlineScanRequest> requests,
            CancellationToken cancellationToken)
        {
            // Copied to a list once, so the logged count and the JSON body sent come from the same
            // items.
            var reqList = requests.ToList();

            // The guard keeps the payload from being serialized to JSON when trace logging is off.
            if (_logger.IsEnabled(LogLevel.Trace))
            {
                _logger.LogTrace(
                    "{0} with {1} files request started. Request payload: {2}",
                    nameof(OnlineScanAsync),
                    reqList.Count,
                    requests.ToJson());
            }

            // The check runs before any URL lookup or network call, so a null token fails with
            // ArgumentNullException and nothing is sent.
            Check.NotNull(accessToken, nameof(accessToken));

            var cacheScanUrlApi = await _antivirusApiUrlsSource.GetCacheScanUrlAsync().ConfigureAwait(false);

            using var request = new HttpRequestMessageBuilder(HttpMethod.Post, cacheScanUrlApi)
                .WithAuthorizationHeader(AuthorizationKind.JwtBearerPrefix, accessToken.ToString() ?? throw new InvalidOperationException("Access token has no string representation."))
                .WithCustomHeader(ApprodSdkHeaders.SubProduct, _product.GetProduct().ToString())
                .WithCustomHeader(ApprodSdkHeaders.ProductVersion, _product.Version.ToString(3))
                .WithJsonContent(reqList)
                .Build();

            try
            {
                // A null body counts as a failure. Because AntivirusApiException derives from
                // AuraApiException, the throw below is caught by the handler further down, logged,
                // and wrapped again with the same message.
                var httpResult = await SendRequestResultAsJsonObjectAsync<IEnumerable<OnlineScanResponse>>(request, cancellationToken).ConfigureAwait(false);
                if (httpResult == null)
                {
                    throw new AntivirusApiException("API returned no data.");
                }

                if (_logger.IsEnabled(LogLevel.Trace))
                {
                    _logger.LogTrace(
                        "{0} with {1} files request started {2} returned status code {3}.",
                        nameof(OnlineScanAsync),
                        reqList.Count,
                        requests.ToJson(),
                        httpResult.ToJson());
                }

                // Each response is keyed by its MD5Hash, so callers look up results by the hash of
                // the file.
                return httpResult.AsDictionary(x => new KeyValuePair<string, OnlineScanResponse>(x.MD5Hash, x));
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown as is, so callers see it as cancellation and it is not
                // logged as an API error.
                throw;
            }
            catch (AuraApiException ex)
            {
                // Only AuraApiException failures are logged and wrapped here; any other exception
                // type leaves the method unchanged.
                _logger.LogError(ex, "{0} with {1} files request started to {2} returned error.", nameof(OnlineScanAsync), reqList.Count, requests.ToJson());
                throw new AntivirusApiException(ex.Message, ex);
            }
        }

        /// <inheritdoc />
        public async Task<IReadOnlyDictionary<string, Uri>> GetUploadFilesUrlsAsync(
            IAuthToken accessToken,
            IEnumerable<UploadFileUrlRequest> files)
        {
            var reqList = files.ToList();

            if (_logger.IsEnabled(LogLevel.Trace))
            {
                _logger.LogTrace(
                    "{0} with {1} files request started. Request payload: {2}",
                    nameof(GetUploadFilesUrlsAsync),
                    reqList.Count,
                    files.ToJson());
            }

            Check.NotNull(accessToken, nameof(accessToken));

            // This call uses the upload endpoint, not the cache-scan one, but builds the request
            // the same way.
            var cacheScanUrlApi = await _antivirusApiUrlsSource.GetUploadFileUrlAsync().ConfigureAwait(false);

            using var request = new HttpRequestMessageBuilder(HttpMethod.Post, cacheScanUrlApi)
                .WithAuthorizationHeader(AuthorizationKind.JwtBearerPrefix, accessToken.ToString() ?? throw new InvalidOperationException("Access token has no string representation."))
                .WithCustomHeader(ApprodSdkHeaders.SubProduct, _product.GetProduct().ToString())
                .WithCustomHeader(ApprodSdkHeaders.ProductVersion, _product.Version.ToString(3))
                .WithJsonContent(reqList)
                .Build();

            try
            {
                // The body is read as a raw JObject because the upload URLs arrive as its property
                // values rather than as a typed list.
                var httpResult = await SendRequestResultAsJsonObjectAsync<JObject>(request).ConfigureAwait(false);
                if (httpResult == null)
                {
                    throw new AntivirusApiException("API returned no data.");
                }

                if (_logger.IsEnabled(LogLevel.Trace))
                {
                    _logger.LogTrace(
                        "{0} with {1} files request started {2} returned status code {3}.",
                        nameof(GetUploadFilesUrlsAsync),
                        reqList.Count,
                        files.ToJson(),
                        httpResult.ToJson());
                }

                // Each property becomes one entry: a property named "report.pdf" whose value is a
                // URL string yields the key "report.pdf" mapped to that Uri. A value that converts
                // to null throws AntivirusApiException, which the AuraApiException handler below
                // then logs and wraps.
                return httpResult.Properties()
                    .AsDictionary(x => new KeyValuePair<string, Uri>(x.Name, x.Value.ToObject<Uri>() ?? throw new AntivirusApiException("API returned an invalid upload URL.")));
            }
            catch (AuraApiResponseException e)
            {
                // Response errors are converted without logging, and the HTTP status code is
                // carried into the antivirus exception.
                throw new AntivirusApiResponseException(e.StatusCode, e.Message, e);
            }
            catch (AuraApiException ex)
            {
                // Any other Aura API failure, including the no-data and invalid-URL cases thrown
                // above, is logged with the request payload and rethrown as AntivirusApiException.
                _logger.LogError(ex, "{0} with {1} files request started to {2} returned error.", nameof(GetUploadFilesUrlsAsync), reqList.Count, files.ToJson());
                throw new AntivirusApiException(ex.Message, ex);
            }
        }
    }
}
