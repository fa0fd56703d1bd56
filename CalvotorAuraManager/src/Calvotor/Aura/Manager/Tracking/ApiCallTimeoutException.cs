/*
 * Exception type with the standard constructors: none, a message, or a message plus an inner
 * exception.
 */
using System;

namespace Calvotor.Aura.Manager.Tracking;

[Serializable]
public class ApiCallTimeoutException : Exception
{
    public ApiCallTimeoutException()
    {
    }

    public ApiCallTimeoutException(string message) : base(message)
    {
    }

    public ApiCallTimeoutException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
