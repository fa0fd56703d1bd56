/*
 * Base exception for Aura API failures, offering the usual constructor set so it can carry a
 * message, an inner exception, or both.
 */
using System;
using System.Runtime.Serialization;

namespace Foundation.AuraPlatform
{
    [Serializable]
    public class AuraApiException : Exception
    {
        public AuraApiException()
        {
        }

        public AuraApiException(string message)
            : base(message)
        {
        }

        public AuraApiException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Runtime serialization constructor, needed alongside the Serializable attribute so
        /// instances can be rebuilt.
        /// </summary>
        protected AuraApiException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
