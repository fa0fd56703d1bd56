/*
 * Marks an upload the server answered with a non-success status. The status code is kept as a
 * typed property, and the message is built as "<numeric code>: <text>".
 */
using System;
using System.Net;
using System.Runtime.Serialization;

namespace Suite.Service.Av.Reporting.Feedback
{
  [Serializable]
  public class AmazonS3ApiResponseException : AmazonS3ApiException
  {
    private readonly HttpStatusCode _statusCode;

    public AmazonS3ApiResponseException(HttpStatusCode statusCode, string responseBody)
      : base(Format(statusCode, responseBody))
    {
      _statusCode = statusCode;
    }

    protected AmazonS3ApiResponseException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }

    public HttpStatusCode StatusCode => _statusCode;

    private static string Format(HttpStatusCode statusCode,
        string responseBody)
    {
      // For example, status 403 with the text "Forbidden" gives the message "403: Forbidden".
      return $"{(int)statusCode}: {responseBody}";
    }
  }
}
