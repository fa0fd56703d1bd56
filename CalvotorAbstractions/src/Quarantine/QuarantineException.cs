using System;
using System.Runtime.Serialization;

namespace Calvotor.Abstractions.Quarantine
{
  /// <summary> Represents non-critical quarantine specific exceptions </summary>
  [Serializable]
  public sealed class QuarantineException : Exception
  {
    /// <summary> Instantiates <see cref="QuarantineException"/> </summary>
    public QuarantineException() { }

    /// <summary> Instantiates <see cref="QuarantineException"/> </summary>
    public QuarantineException(String message) : base(message) { }

    /// <summary> Instantiates <see cref="QuarantineException"/> </summary>
    public QuarantineException(String message, Exception innerException) : base(message, innerException) { }

    /// <summary>
    /// Deserialization constructor needed for a Serializable exception to cross serialization
    /// boundaries. Private is enough because the class is sealed.
    /// </summary>
    private QuarantineException(SerializationInfo info, StreamingContext context) : base(info, context) { }
  }
}
