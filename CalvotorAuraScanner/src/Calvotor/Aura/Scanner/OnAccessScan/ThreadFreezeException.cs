/*
 * Serializable exception type that adds nothing to Exception beyond the three standard
 * constructors.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Immutable;

namespace Calvotor.Aura.Scanner.OnAccessScan
{
    [Serializable]
    public class ThreadFreezeException : Exception
    {
        public ThreadFreezeException()
        {
        }

        public ThreadFreezeException(string message) : base(message)
        {
        }

        /// <summary>
        /// The causing exception is kept as InnerException.
        /// </summary>
        public ThreadFreezeException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
