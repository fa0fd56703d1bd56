using System;
using System.Runtime.Serialization;
using Foundation.Rpc.Client;
using Foundation.Rpc.Client.Faults;
using Suite.Common.Vpn;
using Suite.Common.Vpn.Communication.Faults;

namespace Suite.Client.Vpn.Communication.Faults
{
    /// <summary>
    /// The attribute links this exception to VpnConnectionFault so the RPC client can build it from
    /// a fault sent by the service.
    /// </summary>
    [Serializable]
    [FaultException(typeof(VpnConnectionFault))]
    public class VpnConnectionFaultException : ServiceFaultException
    {
        /// <summary>
        /// Not written by the serialization constructor, so after deserialization FaultType holds
        /// the enum default.
        /// </summary>
        private readonly ConnectionFailedReason _faultType;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="VpnConnectionFaultException" /> class.
        /// </summary>
        public VpnConnectionFaultException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VpnConnectionFaultException"/> class.
        /// </summary>
        /// <param name="fault">The <see cref="VpnConnectionFault"/> that represents this exception.</param>
        public VpnConnectionFaultException(VpnConnectionFault fault)
        {
            // A null fault yields the enum default instead of throwing, so building the exception
            // cannot itself fail.
            _faultType = fault?.FaultType ?? default(ConnectionFailedReason);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VpnConnectionFaultException" /> class by specifying a
        /// message that describes the cause of the exception.
        /// </summary>
        /// <param name="message">
        /// A <see cref="String" /> value that describes the cause of the exception.
        /// </param>
        public VpnConnectionFaultException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VpnConnectionFaultException" /> class by specifying an
        /// a message that describes the cause of the exception as well as a reference to the inner exception that
        /// triggered this exception.
        /// </summary>
        /// <param name="message">
        /// A <see cref="String" /> value that describes the cause of the exception.
        /// </param>
        /// <param name="innerException">
        /// An inner <see cref="Exception" /> that triggered this exception.
        /// </param>
        public VpnConnectionFaultException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VpnConnectionFaultException" /> class by specifying a
        /// <see cref="SerializationInfo" /> and <see cref="StreamingContext" />.
        /// </summary>
        /// <param name="info">
        /// An instance of <see cref="SerializationInfo" /> that corresponds to the serialized data associated with
        /// the exception.
        /// </param>
        /// <param name="context">An instance of <see cref="StreamingContext" />.</param>
        protected VpnConnectionFaultException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Gets the <see cref="ConnectionFailedReason"/> associated with this exception.
        /// </summary>
        public ConnectionFailedReason FaultType => _faultType;
    }
}
