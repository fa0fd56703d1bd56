/*
 * Turns an HTTP reply or a transport exception into a typed response object carrying request
 * metadata. The async entry reads the body, passes it to the virtual string overload that
 * subclasses extend, and adds the parsing time to the measured request time. The string overload
 * checks that the body is JSON and only then deserializes it into T, so valid bodies are parsed
 * twice.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;

using Backend.UserApi.Model.Exceptions;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers
{
  using System.Diagnostics;

  internal abstract class RawResponseMapper<T> where T : BaseResponse, new()
  {
    /// <summary>
    /// A BackendApiRequestException keeps its own metadata. Other exceptions get fresh metadata,
    /// and the status code is filled in only from an HttpRequestException that has one.
    /// </summary>
    internal virtual T FromException(Exception ex)
    {
      var response = new T {Exception = ex};
      if (ex is BackendApiRequestException apiException)
      {
        response.Metadata = apiException.Metadata;
      }
      else
      {
        response.Metadata = new HttpMetadata();

        if (ex is HttpRequestException httpRequestException)
        {
          if (httpRequestException.StatusCode.HasValue)
          {
            response.Metadata.StatusCode = httpRequestException.StatusCode.Value;
          }
        }
      }

      return response;
    }

    internal async Task<T> FromResponse(HttpResponseMessage message, TimeSpan duration)
    {
      var sw = Stopwatch.StartNew();
      var content = await message.Content.ReadAsStringAsync().ConfigureAwait(false);
      var response = FromResponse(content, message);
      sw.Stop();
      // Example: 180 ms of request time plus 4 ms spent reading and mapping gives a Duration of
      // 184 ms.
      response.Metadata.Duration = duration + sw.Elapsed;

      return response;
    }

    protected virtual T FromResponse(string content, HttpResponseMessage message)
    {
      HttpMetadata meta = null;

      try
      {
        meta = new HttpMetadata
        {
          StatusCode = message.StatusCode,
          RequestId  = message.Headers.Contains("x-amz-cf-id") ? message.Headers.GetValues("x-amz-cf-id").FirstOrDefault() : string.Empty,
          RequestUri = message.RequestMessage.RequestUri
        };

        // Empty or non-JSON bodies yield a blank T holding only metadata. This lets plain-text
        // replies reach subclass overrides without an exception.
        if (string.IsNullOrEmpty(content) || !IsValidContent(content))
        {
          return new T {Metadata = meta};
        }

        var serializer = new DataContractJsonSerializer(typeof(T));
        using var requestStream = new MemoryStream(Encoding.UTF8.GetBytes(content));
        var response = serializer.ReadObject(requestStream) as T;
        response.Metadata = meta;

        return response;
      }
      catch (Exception ex)
      {
        // Any failure, including header or URI access, returns a T carrying the exception.
        // Metadata is null if the failure happened before it was built.
        var response = new T {Metadata = meta, Exception = ex};

        return response;
      }
    }

    private static bool IsValidContent(string content)
    {
      try
      {
        using var requestStream = new MemoryStream(Encoding.UTF8.GetBytes(content));
        var serializer = new DataContractJsonSerializer(typeof(object));
        serializer.ReadObject(requestStream);

        return true;
      }
      catch
      {
        return false;
      }
    }
  }
}
