/*
 * A serializable exception signalling that the backend address was blocked. It offers the standard
 * constructor set, with a fixed default message when none is given.
 */
using System;
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.Exceptions
{
    [Serializable]
    public class BackendAddressBlockedException : Exception
    {
        /// <summary>
        /// The default message is used when the caller supplies no text.
        /// </summary>
        public BackendAddressBlockedException()
            : base("Backend address was blocked")
        {
        }

        public BackendAddressBlockedException(string message)
            : base(message)
        {
        }

        public BackendAddressBlockedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// The runtime uses this constructor when deserializing the exception.
        /// </summary>
        protected BackendAddressBlockedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
