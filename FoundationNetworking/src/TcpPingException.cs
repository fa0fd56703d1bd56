/*
 * Declares a serializable exception type that holds an optional message and inner exception, all
 * passed to the base Exception.
 */
using System;

namespace Foundation.Networking
{
    [Serializable]
    public class TcpPingException : Exception
    {
        public TcpPingException()
        {
        }

        public TcpPingException(string message)
            : base(message)
        {
        }

        public TcpPingException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Paired with the Serializable attribute, this constructor rebuilds the exception from
        /// serialized data through the base class.
        /// </summary>
        protected TcpPingException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
