/*
 * Serializable exception type with the three usual constructors. It carries no data beyond the
 * message and the inner exception.
 */
using System;

namespace Calvotor.Sdk.Setup.Actions
{
    [Serializable]
    public class OperationFailedException : Exception
    {
        public OperationFailedException()
            : base()
        { }

        public OperationFailedException(string message)
            : base(message)
        { }

        public OperationFailedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
