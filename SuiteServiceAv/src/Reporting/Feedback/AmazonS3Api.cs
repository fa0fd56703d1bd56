/*
 * Uploads a local file to a given URL with an HTTP PUT, streaming the request body straight from
 * the injected file system. The instance owns one HttpClient, created in the constructor and
 * released in Dispose. Each response is traced before its status is checked. File read errors
 * surface as AmazonS3ApiException, transport errors as AmazonS3ApiRequestException, and
 * non-success statuses as AmazonS3ApiResponseException.
 */
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.IO.Abstractions;
using System.Net.Http;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Web;

namespace Suite.Service.Av.Reporting.Feedback
{
  internal sealed class AmazonS3Api : IAmazonS3Api, IDisposable
  {
    private readonly ILogger<AmazonS3Api> _logger;
    private readonly IFileSystem _fileSystem;
    private readonly HttpClient _http;

    public AmazonS3Api(ILogger<AmazonS3Api> logger,
        IFileSystem fileSystem)
    {
      Check.NotNull(logger, nameof(logger));
      Check.NotNull(fileSystem, nameof(fileSystem));

      _logger = logger;
      _fileSystem = fileSystem;
      // The client is created per instance and is only released by Dispose, so callers must
      // dispose this object.
      _http = new HttpClientBuilder().Build();
    }

    public void Dispose()
    {
      _http.Dispose();
    }

    public async Task UploadFileAsync(string filePath, Uri url)
    {
      Check.NotEmpty(filePath, nameof(filePath));
      Check.NotNull(url, nameof(url));

      // AmazonS3ApiResponseException thrown below matches neither catch clause, so it reaches the
      // caller unwrapped.
      try
      {
        using Stream stream = _fileSystem.File.OpenRead(filePath);
        using StreamContent request = new(stream);
        HttpResponseMessage response = await _http.PutAsync(url,
            request).ConfigureAwait(false);

        // Logging runs before the status check, so failed responses are traced as well.
        await LogHttpResponse(response).ConfigureAwait(false);

        if (!response.IsSuccessStatusCode)
        {
          throw new AmazonS3ApiResponseException(response.StatusCode, response.ReasonPhrase);
        }
      }
      catch (Exception ex)
      when (ex is IOException or UnauthorizedAccessException)
      {
        _logger.LogError(ex, "Failed to read file to post to AWS S3");

        // The innermost exception's message becomes the message, and the original exception is
        // kept as the inner exception.
        throw new AmazonS3ApiException(ex.GetBaseException().Message, ex);
      }
      catch (HttpRequestException ex)
      {
        _logger.LogError(ex, "Failed to post to AWS S3");

        throw new AmazonS3ApiRequestException(ex.GetBaseException().Message, ex);
      }
    }

    private async Task LogHttpResponse(HttpResponseMessage response)
    {
      // The response body is only read when Trace is enabled, which avoids the extra read
      // otherwise.
      if (_logger.IsEnabled(LogLevel.Trace))
      {
        // RequestMessage may be null, and then the logged URI is null.
        Uri uri = response.RequestMessage?.RequestUri;

        string content = response.Content is not null
            ? await response.Content.ReadAsStringAsync().ConfigureAwait(false)
            : $"{typeof(HttpResponseMessage)} has {nameof(HttpResponseMessage.Content)} as null";

        _logger.LogTrace("{Uri} , {Response}", uri, content);
      }
    }
  }
}
