/*
 * Client-side exception that the FaultException attribute ties to
 * InvalidUninstallWscIntegrationIdentityFault, so that fault can surface as a typed exception. It
 * offers the usual message and inner-exception constructors.
 */
using System;
using System.Runtime.Serialization;
using Foundation.Rpc.Client.Faults;

namespace Calvotor.Common.Communication
{
    [Serializable]
    [FaultException(typeof(InvalidUninstallWscIntegrationIdentityFault))]
    public class InvalidUninstallWscIntegrationIdentityFaultException : Exception
    {
        public InvalidUninstallWscIntegrationIdentityFaultException()
        {
        }

        public InvalidUninstallWscIntegrationIdentityFaultException(string message)
            : base(message)
        {
        }

        public InvalidUninstallWscIntegrationIdentityFaultException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Serialization constructor that goes with the Serializable attribute and lets the
        /// exception be rebuilt from SerializationInfo.
        /// </summary>
        protected InvalidUninstallWscIntegrationIdentityFaultException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
