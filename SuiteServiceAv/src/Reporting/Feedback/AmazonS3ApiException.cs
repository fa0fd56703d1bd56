/*
 * Base exception for upload failures, with the standard exception constructors, including the
 * serialization constructor required for a type marked [Serializable].
 */
using System;
using System.Runtime.Serialization;

namespace Suite.Service.Av.Reporting.Feedback
{
  [Serializable]
  public class AmazonS3ApiException : Exception
  {
    public AmazonS3ApiException()
    {
    }

    public AmazonS3ApiException(string message)
      : base(message)
    {
    }

    public AmazonS3ApiException(string message, Exception innerException)
      : base(message, innerException)
    {
    }

    /// <summary>
    /// Called during deserialization; the base class restores the message and inner exception from
    /// info.
    /// </summary>
    protected AmazonS3ApiException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }
  }
}
