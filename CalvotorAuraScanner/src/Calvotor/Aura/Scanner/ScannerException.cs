/*
 * Exception type for scanner failures, with the usual constructors: none, a message, or a message
 * with an inner cause.
 */
using System;

namespace Calvotor.Aura.Scanner;

[Serializable]
public class ScannerException
    : Exception
{
    public ScannerException()
    {
    }

    public ScannerException(string message) : base(message)
    {
    }

    public ScannerException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
