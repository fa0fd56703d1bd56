using System;
using System.Net;
using Foundation.Common.Networking;
using Foundation.Firewall.Events;
using Foundation.NetFilterSdk.Interop;

namespace Foundation.Firewall.NetFilter
{
    /// <summary>
    /// Data of a TCP connection, copied out of the driver's buffer.
    /// </summary>
    internal sealed class NetFilterSdkTcpDataEventParameters : ConnectionIdEventParameters, ITcpDataEventParameters
    {
        /// <summary>
        /// The array is wrapped as it is, not copied again, so the caller must not change it after
        /// handing it over.
        /// </summary>
        internal NetFilterSdkTcpDataEventParameters(ulong id, byte[] data) : base(id)
        {
            Data = data;
        }

        public ReadOnlyMemory<byte> Data { get; }
    }

    internal sealed class NetFilterSdkUdpSocketEventParameters : ConnectionIdEventParameters, IUdpSocketEventParameters
    {
        internal NetFilterSdkUdpSocketEventParameters(ulong id, NF_UDP_CONN_INFO connectionInfo) : base(id)
        {
            // The driver's process id is unsigned; in the default unchecked context the cast keeps
            // the bits, so values above int.MaxValue come out negative.
            ProcessId = (int)connectionInfo.processId;
            LocalEndPoint = IPEndPointExtensions.CreateFromBytes(connectionInfo.localAddress);
        }

        public int ProcessId { get; }

        public IPEndPoint LocalEndPoint { get; }
    }

    internal sealed class NetFilterSdkUdpConnectionEventParameters : ConnectionIdEventParameters, IUdpConnectionEventParameters
    {
        internal NetFilterSdkUdpConnectionEventParameters(ulong id, NF_UDP_CONN_REQUEST connectionRequest) : base(id)
        {
            RemoteEndPoint = IPEndPointExtensions.CreateFromBytes(connectionRequest.remoteAddress);
        }

        public IPEndPoint RemoteEndPoint { get; }
    }

    /// <summary>
    /// A datagram, copied out of the driver's buffer, with the endpoint it comes from or goes to.
    /// </summary>
    internal sealed class NetFilterSdkUdpDataEventParameters : ConnectionIdEventParameters, IUdpDataEventParameters
    {
        /// <summary>
        /// As with TCP data, the array is wrapped without a further copy.
        /// </summary>
        internal NetFilterSdkUdpDataEventParameters(ulong id, IPEndPoint remoteEndPoint, byte[] data) : base(id)
        {
            RemoteEndPoint = remoteEndPoint;
            Data = data;
        }

        public IPEndPoint RemoteEndPoint { get; }

        public ReadOnlyMemory<byte> Data { get; }
    }

    /// <summary>
    /// IP packets carry no connection id, so unlike the types above this one does not derive from
    /// ConnectionIdEventParameters.
    /// </summary>
    internal sealed class NetFilterSdkIPEventParameters : IIPEventParameters
    {
        internal NetFilterSdkIPEventParameters(byte[] data)
        {
            Data = data;
        }

        public ReadOnlyMemory<byte> Data { get; }
    }
}
