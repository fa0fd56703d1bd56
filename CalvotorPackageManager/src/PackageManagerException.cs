/*
 * Exception that reports package manager failures, such as a failed package list query. The
 * private constructor lets the [Serializable] type be rebuilt from SerializationInfo.
 */
using System;
using System.Runtime.Serialization;

namespace Calvotor.PackageManager
{
  [Serializable]
  public sealed class PackageManagerException : Exception
  {
    public PackageManagerException()
    {
    }

    public PackageManagerException(string message)
      : base(message)
    {
    }

    public PackageManagerException(string message, Exception innerException)
      : base(message, innerException)
    {
    }

    private PackageManagerException(SerializationInfo serializationInfo, StreamingContext streamingContext)
      : base(serializationInfo, streamingContext)
    {
    }
  }
}
