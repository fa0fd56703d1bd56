using Foundation.Annotations;
using Foundation.Common.Web;
using NLog;
using System;
using System.IO;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace Foundation.AuraPlatform
{
    /// <summary>
    /// Base class for AuraAPI APIs.
    /// </summary>
    public abstract class AuraApiBase : IDisposable
    {
        /// <summary>
        /// The logger used for this class.
        /// </summary>
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Access to the HTTP API.
        /// </summary>
        private readonly HttpClient _client;

        /// <summary>
        /// Whether this object has been disposed.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Constructs a new <see cref="AuraApiBase" />.
        /// </summary>
        protected AuraApiBase([NotNull] IHttpMessageHandlerFactory httpMessageHandlerFactory)
        {
            Check.NotNull(httpMessageHandlerFactory, nameof(httpMessageHandlerFactory));

            // The factory gets the concrete subclass type, so each derived API can be given its
            // own handler.
            _client = new HttpClientBuilder(httpMessageHandlerFactory.Create(GetType()))
                      .Build();
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // No finalizer is declared here; this stops one in a derived class from running after
            // an explicit Dispose.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the resources used by this object.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    _client.Dispose();
                }

                _disposed = true;
            }
        }

        #region auxiliary

        /// <summary>
        /// Sends the specified <see cref="HttpRequestMessage" />, but does not attempt to read the result.
        /// </summary>
        /// <param name="requestMessage"><see cref="HttpRequestMessage" /> to send.</param>
        protected async Task SendRequestAsync(HttpRequestMessage requestMessage)
        {
            // The int result is only a placeholder so the generic core can be reused; the content
            // is never read.
            await SendRequestAsync<int>(requestMessage, _ => Task.FromResult(0), CancellationToken.None)
                  .ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the specified <see cref="HttpRequestMessage" />, but does not attempt to read the result.
        /// </summary>
        /// <param name="requestMessage"><see cref="HttpRequestMessage" /> to send.</param>
        /// <param name="cancellationToken">
        /// A <see cref="CancellationToken" /> used to control the execution.
        /// </param>
        protected async Task SendRequestAsync(HttpRequestMessage requestMessage, CancellationToken cancellationToken)
        {
            // Same as the overload above, but passes the caller's token so cancellation is
            // rethrown rather than reported as a timeout.
            await SendRequestAsync<int>(requestMessage, _ => Task.FromResult(0), cancellationToken)
                  .ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the specified <see cref="HttpRequestMessage" />, attempting to read the result as a byte array.
        /// </summary>
        /// <param name="requestMessage"><see cref="HttpRequestMessage" /> to send.</param>
        protected async Task<byte[]> SendRequestResultAsByteArrayAsync(HttpRequestMessage requestMessage)
        {
            return await SendRequestAsync(requestMessage, httpContent => httpContent.ReadAsByteArrayAsync(), CancellationToken.None)
                         .ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the specified <see cref="HttpRequestMessage" />, attempting to read the result as a byte array.
        /// </summary>
        /// <param name="requestMessage"><see cref="HttpRequestMessage" /> to send.</param>
        /// <param name="cancellationToken">
        /// A <see cref="CancellationToken" /> used to control the execution.
        /// </param>
        protected async Task<byte[]> SendRequestResultAsByteArrayAsync(HttpRequestMessage requestMessage, CancellationToken cancellationToken)
        {
            return await SendRequestAsync(requestMessage, httpContent => httpContent.ReadAsByteArrayAsync(), cancellationToken)
                         .ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the specified <see cref="HttpRequestMessage" />, attempting to read the result as a stream.
        /// </summary>
        /// <param name="requestMessage"><see cref="HttpRequestMessage" /> to send.</param>
        protected async Task<Stream> SendRequestResultAsStreamAsync(HttpRequestMessage requestMessage)
        {
            return await SendRequestAsync<Stream>(requestMessage, async httpContent => new MemoryStream(await httpContent.ReadAsByteArrayAsync().ConfigureAwait(false)), CancellationToken.None)
                         .ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the specified <see cref="HttpRequestMessage" />, attempting to read the result as a stream.
        /// </summary>
        /// <param name="requestMessage"><see cref="HttpRequestMessage" /> to send.</param>
        /// <param name="cancellationToken">
        /// A <see cref="CancellationToken" /> used to control the execution.
        /// </param>
        protected async Task<Stream> SendRequestResultAsStreamAsync(HttpRequestMessage requestMessage, CancellationToken cancellationToken)
        {
            return await SendRequestAsync<Stream>(requestMessage, async httpContent => new MemoryStream(await httpContent.ReadAsByteArrayAsync().ConfigureAwait(false)), cancellationToken)
                         .ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the specified <see cref="HttpRequestMessage" />, attempting to read the result as JSON object.
        /// </summary>
        /// <typeparam name="T">The type of the JSON object.</typeparam>
        /// <param name="requestMessage"><see cref="HttpRequestMessage" /> to send.</param>
        protected async Task<T> SendRequestResultAsJsonObjectAsync<T>(HttpRequestMessage requestMessage)
        {
            return await SendRequestAsync(requestMessage, httpContent => httpContent.ReadAsJsonAsync<T>(), CancellationToken.None)
                         .ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the specified <see cref="HttpRequestMessage" />, attempting to read the result as JSON object.
        /// </summary>
        /// <typeparam name="T">The type of the JSON object.</typeparam>
        /// <param name="requestMessage"><see cref="HttpRequestMessage" /> to send.</param>
        /// <param name="cancellationToken">
        /// A <see cref="CancellationToken" /> used to control the execution.
        /// </param>
        protected async Task<T> SendRequestResultAsJsonObjectAsync<T>(HttpRequestMessage requestMessage, CancellationToken cancellationToken)
        {
            return await SendRequestAsync(requestMessage, httpContent => httpContent.ReadAsJsonAsync<T>(), cancellationToken)
                         .ConfigureAwait(false);
        }

        /// <summary>
        /// Extracts the response message.
        /// </summary>
        /// <param name="response">The response message.</param>
        protected virtual async Task<string> ExtractResponseMessage(HttpResponseMessage response)
        {
            Check.NotNull(response, nameof(response));

            string responseMessage = null;

            if (response.Content != null)
            {
                try
                {
                    var error = await response.Content.ReadAsJsonAsync<AuraApiErrorResponse>()
                                              .ConfigureAwait(false);

                    responseMessage = error?.Message;
                }
                catch (SerializationException ex)
                {
                    // ignore exception when parsing JSON error message

                    var json = await response.Content.ReadAsStringAsync()
                                             .ConfigureAwait(false);

                    _logger.Warn(ex, "Unable to parse content as JSON.\n{0}", json);
                }
            }

            // Falls back in order: JSON message, HTTP reason phrase, then the empty string, so the
            // result is never null.
            return responseMessage ?? response.ReasonPhrase ?? string.Empty;
        }

        #endregion

        #region core members

        /// <summary>
        /// Shared path for every public send overload: sends, traces, turns a non-success status
        /// into AuraApiResponseException, then hands the content to transformResult.
        /// </summary>
        private async Task<T> SendRequestAsync<T>(HttpRequestMessage requestMessage, Func<HttpContent, Task<T>> transformResult, CancellationToken cancellationToken)
        {
            try
            {
                // The response is disposed when this block exits, so transformResult must read the
                // content fully before returning; a stream from ReadAsStreamAsync belongs to this
                // response.
                using (var response = await _client.SendAsync(requestMessage, cancellationToken)
                                                   .ConfigureAwait(false))
                {
                    // Runs before the status check so error replies are traced too. When tracing
                    // is on, this reads the content as a string first, before
                    // ExtractResponseMessage or transformResult read it again.
                    await LogRequest(response)
                          .ConfigureAwait(false);

                    if (!response.IsSuccessStatusCode)
                    {
                        var responseMessage = await ExtractResponseMessage(response)
                                                  .ConfigureAwait(false);

                        // Thrown inside the try, but AuraApiResponseException is not among the
                        // caught types, so it reaches the caller as it is.
                        throw new AuraApiResponseException(response.StatusCode, responseMessage);
                    }

                    return await transformResult(response.Content)
                               .ConfigureAwait(continueOnCapturedContext: false);
                }
            }
            catch (SerializationException ex)
            {
                // GetBaseException gives the innermost cause, so the message names the underlying
                // parse failure, not a wrapper.
                throw new AuraApiException("Serialization failure. " + ex.GetBaseException().Message, ex);
            }
            catch (HttpRequestException ex)
            {
                throw new AuraApiRequestException(ex.GetBaseException().Message, ex);
            }
            catch (TaskCanceledException) when (cancellationToken.IsCancellationRequested)
            {
                throw;
            }
            catch (OperationCanceledException ex)
            {
                throw new AuraApiRequestException("AuraApi request timed out.", ex);
            }
        }

        #endregion

        #region private members

        private static async Task LogRequest(HttpResponseMessage response)
        {
            // The body is read as text only when trace logging is on, so nothing is read for the
            // log otherwise.
            if (_logger.IsTraceEnabled)
            {
                // RequestMessage may be null, in which case the log shows an empty URI.
                var requestUri = response.RequestMessage?.RequestUri;
                var responseText = response.Content != null
                                       ? await response.Content.ReadAsStringAsync()
                                                       .ConfigureAwait(false)
                                       : "<no response>";

                _logger.Trace("[{0}] Response: {1}", requestUri, responseText);
            }
        }

        #endregion
    }
}
