/*
 * Derives from AuraApiException and adds only pass-through constructors, so callers can catch it
 * by its own type or as the base type.
 */
using System;
using System.Runtime.Serialization;

namespace Foundation.AuraPlatform
{
    [Serializable]
    public class AuraApiRequestException : AuraApiException
    {
        public AuraApiRequestException()
        {
        }

        public AuraApiRequestException(string message)
            : base(message)
        {
        }

        public AuraApiRequestException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Serialization constructor that passes the stored data straight to the base.
        /// </summary>
        protected AuraApiRequestException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
