/*
 * Client-side exception that the FaultException attribute binds to InvalidWscIdentityFault, with
 * the standard exception constructors.
 */
using System;
using System.Runtime.Serialization;
using Foundation.Rpc.Client.Faults;

namespace Calvotor.Common.Communication
{
    [Serializable]
    [FaultException(typeof(InvalidWscIdentityFault))]
    public class InvalidWscIdentityFaultException : Exception
    {
        public InvalidWscIdentityFaultException()
        {
        }

        public InvalidWscIdentityFaultException(string message)
            : base(message)
        {
        }

        public InvalidWscIdentityFaultException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Serialization constructor that restores the exception from SerializationInfo.
        /// </summary>
        protected InvalidWscIdentityFaultException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
