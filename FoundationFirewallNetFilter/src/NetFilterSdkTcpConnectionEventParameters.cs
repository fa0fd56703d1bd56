using System;
using System.Net;
using System.Net.Sockets;
using Foundation.Common.Networking;
using Foundation.Firewall.Events;
using Foundation.Firewall.Rules;
using Foundation.NetFilterSdk.Interop;

namespace Foundation.Firewall.NetFilter
{
    /// <summary>
    ///     Provides parameters for NetFilter SDK TCP connection related events.
    /// </summary>
    internal sealed class NetFilterSdkTcpConnectionEventParameters
        : ConnectionIdEventParameters, ITcpConnectionEventParameters
    {
        /// <summary>
        /// Endpoints are parsed from the native address bytes only on first access and then cached
        /// for the life of the instance.
        /// </summary>
        private readonly Lazy<IPEndPoint> localEndPoint;
        private readonly Lazy<IPEndPoint> remoteEndPoint;
        /// <summary>
        /// Holds a handler-supplied remote endpoint; null means no override, and setting null
        /// clears it back to the native value.
        /// </summary>
        private IPEndPoint remoteEndPointOverride;
        /// <summary>
        /// Null until a handler sets flags, so the getter can fall back to the native flag value.
        /// </summary>
        private FilteringFlags? filteringFlags;
        private readonly ulong id;
        /// <summary>
        /// A copy of the native structure taken at construction; later changes to the caller's
        /// structure are not seen here.
        /// </summary>
        private readonly NF_TCP_CONN_INFO connectionInfo;

        /// <summary>
        ///     Initializes a new instance of the NetFilterSdkTcpConnectionEventParameters class
        ///     using the provided event id and TCP connection information.
        /// </summary>
        internal NetFilterSdkTcpConnectionEventParameters(ulong id, ref NF_TCP_CONN_INFO connectionInfo) : base(id)
        {
            this.id = id;
            this.connectionInfo = connectionInfo;
            this.localEndPoint = new Lazy<IPEndPoint>(this.GetLocalEndPoint);
            this.remoteEndPoint = new Lazy<IPEndPoint>(this.GetRemoteEndPoint);
        }

        /// <summary>
        ///     Gets the id of the process responsible for the network traffic.
        /// </summary>
        public int ProcessId
        {
            // The native process id is narrowed to int, so values above int.MaxValue would come
            // out negative.
            get { return (int)this.ConnectionInfo.processId; }
        }

        /// <summary>
        ///     Gets the direction of the traffic being triggered by this event.
        /// </summary>
        public FilteringRuleDirection Direction
        {
            // Assumes the native direction values match the FilteringRuleDirection members one for
            // one.
            get { return (FilteringRuleDirection)this.ConnectionInfo.direction; }
        }

        /// <summary>
        ///     Gets the protocol of the network traffic (IP version).
        /// </summary>
        public AddressFamily AddressFamily
        {
            // Assumes the native ip_family values match System.Net.Sockets.AddressFamily codes.
            get { return (AddressFamily)this.ConnectionInfo.ip_family; }
        }

        /// <summary>
        ///     Gets the local endpoint that will be used for the connection, 
        ///     i.e. the local IP address and port.
        /// </summary>
        /// <remarks>
        ///     This property always returns the local endpoint found in the connection information, 
        ///     even if an override (provided by <see cref="RemoteEndPoint" />) is specified.
        ///     This is because overriding the local endpoint is not supported.
        /// </remarks>
        public IPEndPoint LocalEndPoint
        {
            get { return this.localEndPoint.Value; }
        }

        /// <summary>
        ///     Gets or sets the remote endpoint that the connection will be established to, 
        ///     i.e. the remote IP address and port.
        /// </summary>
        /// <remarks>
        ///     This property will return any added override when set, 
        ///     otherwise the value found in the connection information is returned.
        /// </remarks>
        public IPEndPoint RemoteEndPoint
        {
            // The override wins over the parsed native address; the native value is still parsed
            // only if no override is set when first read.
            get { return this.remoteEndPointOverride ?? this.remoteEndPoint.Value; }
            set { this.remoteEndPointOverride = value; }
        }

        /// <summary>
        ///     Gets or sets the filtering flags that will be/are used when allowing the connection.
        /// </summary>
        /// <remarks>
        ///     This property returns the value set on this instance, otherwise
        ///     the filtering flags found in the connection information.
        /// </remarks>
        public FilteringFlags FilteringFlags
        {
            // The native flag is cast through int so it converts to the FilteringFlags enum; set
            // flags always win, even when equal to the native value.
            get { return this.filteringFlags ?? (FilteringFlags)(int)this.ConnectionInfo.filteringFlag; }
            set { this.filteringFlags = value;  }
        }

        /// <summary>
        ///     Gets the id of the connection to which the network traffic belongs.
        /// </summary>
        internal ulong Id
        {
            get { return this.id; }
        }

        /// <summary>
        ///     Gets the TCP connection information native structure.
        /// </summary>
        internal NF_TCP_CONN_INFO ConnectionInfo
        {
            get { return this.connectionInfo; }
        }

        /// <summary>
        ///     Gets a value indicating whether the remote endpoint has been set on this instance.
        /// </summary>
        internal bool RemoteEndPointSet
        {
            // True for any non-null override, even one equal to the native remote endpoint.
            get { return !object.Equals(this.remoteEndPointOverride, null); }
        }

        /// <summary>
        ///     Gets a value indicating whether the filtering flags have been set on this instance.
        /// </summary>
        internal bool FilteringFlagsSet
        {
            // Lets callers tell an explicit flag choice apart from the native default, since the
            // getter returns a value either way.
            get { return this.filteringFlags.HasValue; }
        }

        private IPEndPoint GetLocalEndPoint()
        {
            return IPEndPointExtensions.CreateFromBytes(this.ConnectionInfo.localAddress);
        }

        private IPEndPoint GetRemoteEndPoint()
        {
            return IPEndPointExtensions.CreateFromBytes(this.ConnectionInfo.remoteAddress);
        }
    }
}
