/*
 * Serializable exception for notification failures; the message-only constructor is internal, so
 * outside code can create one only with no arguments or with an inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace Foundation.SystemNotifications
{
  [Serializable]
  public class SystemNotificationException : Exception
  {
    public SystemNotificationException()
    {
    }

    internal SystemNotificationException(string message)
      : base(message)
    {
    }

    public SystemNotificationException(string message, Exception innerException)
      : base(message, innerException)
    {
    }

    /// <summary>
    /// Constructor used to rebuild the exception from serialized data.
    /// </summary>
    protected SystemNotificationException(SerializationInfo serializationInfo, StreamingContext streamingContext)
      : base(serializationInfo, streamingContext)
    {
    }
  }
}
