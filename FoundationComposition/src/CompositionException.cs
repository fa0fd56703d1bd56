using System;
using System.Runtime.Serialization;


namespace Foundation.Composition;

/// <summary>
///  Indicates that the container has run into problems fulfilling a part export.
/// </summary>
[Serializable]
public class CompositionException : Exception
{
    /// <summary>
    /// Initializes a new instance of the <see cref="CompositionException"/> class.
    /// </summary>
    public CompositionException()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CompositionException"/> class.
    /// </summary>
    /// <param name="message">The message to associate with the exception.</param>
    public CompositionException(string? message) : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CompositionException"/> class.
    /// </summary>
    /// <param name="message">The message to associate with the exception.</param>
    /// <param name="innerException">The inner exception that caused this exception</param>
    public CompositionException(string? message, Exception? innerException) : base(message, innerException)
    {
    }


    /// <summary>
    /// Initializes a new instance of the <see cref="CompositionException"/> class.
    /// </summary>
    /// <param name="info">The serialization info.</param>
    /// <param name="context">The serialization context.</param>
    protected CompositionException(SerializationInfo? info, StreamingContext context) : base(info, context)
    {
    }
}
