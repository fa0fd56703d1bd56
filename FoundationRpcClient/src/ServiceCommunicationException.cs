/*
 * Defines the exceptions for failed service communication: a base type and two subclasses, one for
 * faults raised inside the service and one for an unavailable endpoint. Each type has the standard
 * constructor set, including the protected serialization constructor that [Serializable]
 * exceptions need. ServiceFaultException also puts the text of an inner FaultException ahead of
 * its own text when converted to a string.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.ServiceModel;
using Foundation.Annotations;

namespace Foundation.Rpc.Client
{
    /// <summary>
    /// Generic exception for service communication failure/problems.
    /// </summary>
    [Serializable]
    public class ServiceCommunicationException : Exception
    {
        public ServiceCommunicationException()
        {
        }

        public ServiceCommunicationException([CanBeNull] string message) : base(message)
        {
        }

        public ServiceCommunicationException([CanBeNull] string message, [CanBeNull] Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data. Derived types chain to this constructor, so
        /// the base state is restored from the same SerializationInfo.
        /// </summary>
        protected ServiceCommunicationException([NotNull] SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// An communication problem resides within the service.
    /// </summary>
    [Serializable]
    public class ServiceFaultException : ServiceCommunicationException
    {
        public ServiceFaultException()
        {
        }

        public ServiceFaultException([CanBeNull] string message) : base(message)
        {
        }

        public ServiceFaultException([CanBeNull] string message, [CanBeNull] Exception innerException)
            : base(message, innerException)
        {
        }

        protected ServiceFaultException([NotNull] SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Prepends the inner fault's text when one is present. For example, with a FaultException
        /// inner exception the result is the fault's ToString, then a newline, then the standard
        /// exception text. Exception.ToString also includes the inner exception, so the fault
        /// appears twice.
        /// </summary>
        public override string ToString()
        {
            // The as cast gives null for a missing inner exception or one of another type. Typed
            // FaultException<T> instances still match because they derive from FaultException.
            var faultException = InnerException as FaultException;
            if (faultException != null)
            {
                return string.Format("{0}{1}{2}", faultException, Environment.NewLine, base.ToString());
            }
            return base.ToString();
        }
    }

    /// <summary>
    /// Service (endpoint) is not available.
    /// </summary>
    [Serializable]
    public class ServiceUnavailableException : ServiceCommunicationException
    {
        public ServiceUnavailableException()
        {
        }

        public ServiceUnavailableException([CanBeNull] string message) : base(message)
        {
        }

        public ServiceUnavailableException([CanBeNull] string message, [CanBeNull] Exception innerException)
            : base(message, innerException)
        {
        }

        protected ServiceUnavailableException([NotNull] SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
