using System;
using System.Runtime.Serialization;

namespace Suite.Service.AuraPlatform.Profile;

/// <summary>
/// Base class for exceptions thrown by the Profile Api.
/// </summary>
[Serializable]
public class ProfileApiException : Exception {
  /// <summary>
  /// Initializes a new instance of the <see cref="ProfileApiException"/> class.
  /// </summary>
  public ProfileApiException() { }

  /// <summary>
  /// Initializes a new instance of the <see cref="ProfileApiException"/> class with a specified error message.
  /// </summary>
  /// <param name="message">The message that describes the error.</param>
  public ProfileApiException(string message) : base(message) { }

  /// <summary>
  /// Initializes a new instance of the <see cref="ProfileApiException"/> class with a specified error message.
  /// </summary>
  /// <param name="message">The message that describes the error.</param>
  /// <param name="innerException">The exception that is the cause of the current exception.</param>
  public ProfileApiException(string message, Exception innerException) : base(message, innerException) { }

  /// <summary>
  /// Initializes a new instance of the <see cref="ProfileApiException"/> class.
  /// </summary>
  /// <param name="info">The data that is required to serialize or deserialize an object.</param>
  /// <param name="context">Description of the source and destination of the specified serialized stream.</param>
  protected ProfileApiException(SerializationInfo info, StreamingContext context) : base(info, context) { }
} // ProfileApiException
