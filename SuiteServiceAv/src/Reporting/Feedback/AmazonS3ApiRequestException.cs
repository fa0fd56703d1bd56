/*
 * Marks upload failures in which the HTTP request itself failed, as when the client throws
 * HttpRequestException. It derives from AmazonS3ApiException, so handlers of that base type also
 * catch it.
 */
using System;
using System.Runtime.Serialization;

namespace Suite.Service.Av.Reporting.Feedback
{
  [Serializable]
  public class AmazonS3ApiRequestException : AmazonS3ApiException
  {
    public AmazonS3ApiRequestException()
    {
    }

    public AmazonS3ApiRequestException(string message)
      :base(message)
    {
    }

    public AmazonS3ApiRequestException(string message, Exception innerException)
      : base(message, innerException)
    {
    }

    protected AmazonS3ApiRequestException(SerializationInfo info, StreamingContext context) 
      : base(info, context)
    {
    }
  }
}
