using System;
using System.Runtime.Serialization;

namespace Foundation.ServiceDiscovery
{
    /// <summary>
    ///     • Represents an exception that is thrown in the context of service discovery.
    /// </summary>
    [Serializable]
    public class ServiceDiscoveryException : Exception
    {
        /// <summary>
        ///     • Constructs an exception out of the specified message and inner exception.
        /// </summary>
        /// <param name="message">The semantic error message.</param>
        /// <param name="innerException">The originals cause of this exception.</param>
        public ServiceDiscoveryException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        ///     • Constructs an exception out of the specified message.
        /// </summary>
        /// <param name="message">The semantic error message.</param>
        public ServiceDiscoveryException(string message)
            : base(message)
        {
        }

        /// <summary>
        ///     • Parameterless constructor.
        /// </summary>
        public ServiceDiscoveryException()
        {
        }

        /// <summary>
        ///     • Constructs an exception out of serialized data.
        /// </summary>
        protected ServiceDiscoveryException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
