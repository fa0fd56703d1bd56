using System;
using System.Globalization;
using System.Net;
using System.Runtime.InteropServices;
using Foundation.Annotations;
using Foundation.Common.Networking;
using Foundation.Firewall.Events;
using Foundation.NetFilterSdk.Interop;
using NLog;

namespace Foundation.Firewall.NetFilter
{
    /// <summary>
    /// Receives the driver's TCP and UDP notifications, raises them through the firewall events,
    /// and passes the data on unchanged. A handler of a connect request may redirect the
    /// connection or change its filtering flags; the request is changed in place.
    /// </summary>
    internal sealed class NetFilterSdkEventHandler : NF_EventHandler
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly INetFilterSdkService service;
        private readonly IFilteringThreadEventsInternal filteringThreadEvents;
        private readonly ITcpEventsInternal tcpEvents;
        private readonly IUdpEventsInternal udpEvents;

        /// <summary>
        /// All four dependencies are required, and a null one is rejected here.
        /// </summary>
        internal NetFilterSdkEventHandler(
            INetFilterSdkService service,
            IFilteringThreadEventsInternal filteringThreadEvents,
            ITcpEventsInternal tcpEvents,
            IUdpEventsInternal udpEvents)
        {
            this.service = Check.NotNull(service, nameof(service));
            this.filteringThreadEvents = Check.NotNull(filteringThreadEvents, nameof(filteringThreadEvents));
            this.tcpEvents = Check.NotNull(tcpEvents, nameof(tcpEvents));
            this.udpEvents = Check.NotNull(udpEvents, nameof(udpEvents));
        }

        /// <summary>
        /// These lower-case members are the NF_EventHandler callbacks the driver calls.
        /// </summary>
        public void threadStart() => Run(nameof(threadStart), filteringThreadEvents.OnThreadStart);

        public void threadEnd() => Run(nameof(threadEnd), filteringThreadEvents.OnThreadEnd);

        public void tcpConnectRequest(ulong id, ref NF_TCP_CONN_INFO pConnInfo)
        {
            // The parameters wrap the driver's request. After the handlers run, only the values a
            // handler set are written back below.
            var parameters = new NetFilterSdkTcpConnectionEventParameters(id, ref pConnInfo);
            Run(nameof(tcpConnectRequest), () => tcpEvents.OnConnectRequest(parameters));

            if (parameters.RemoteEndPointSet)
            {
                // Passing the existing length keeps the new address buffer at least as long as the
                // native field.
                pConnInfo.remoteAddress = ToSocketAddress(parameters.RemoteEndPoint, pConnInfo.remoteAddress.Length);
            }

            if (parameters.FilteringFlagsSet)
            {
                // The cast keeps every bit, including the hint bits from 0x10000 up.
                pConnInfo.filteringFlag = (uint)parameters.FilteringFlags;
            }
        }

        /// <summary>
        /// Here pConnInfo is passed by value, so ref points at this local copy and nothing a
        /// handler changes reaches the driver.
        /// </summary>
        public void tcpConnected(ulong id, NF_TCP_CONN_INFO pConnInfo) =>
            Run(nameof(tcpConnected), () => tcpEvents.OnConnected(new NetFilterSdkTcpConnectionEventParameters(id, ref pConnInfo)));

        public void tcpClosed(ulong id, NF_TCP_CONN_INFO pConnInfo) =>
            Run(nameof(tcpClosed), () => tcpEvents.OnClosed(new NetFilterSdkTcpConnectionEventParameters(id, ref pConnInfo)));

        public void tcpReceive(ulong id, IntPtr buf, int len)
        {
            // Handlers get a managed copy of the data, not the driver's buffer.
            Run(nameof(tcpReceive), () => tcpEvents.OnReceive(new NetFilterSdkTcpDataEventParameters(id, Copy(buf, len))));
            // This runs even when the event handler threw, because Run logs the failure and
            // returns.
            Run(nameof(service.TcpPostReceive), () => service.TcpPostReceive(id, buf, len));
        }

        public void tcpSend(ulong id, IntPtr buf, int len)
        {
            Run(nameof(tcpSend), () => tcpEvents.OnSend(new NetFilterSdkTcpDataEventParameters(id, Copy(buf, len))));
            Run(nameof(service.TcpPostSend), () => service.TcpPostSend(id, buf, len));
        }

        public void tcpCanReceive(ulong id) => Run(nameof(tcpCanReceive), () => tcpEvents.OnCanReceive(new ConnectionIdEventParameters(id)));

        public void tcpCanSend(ulong id) => Run(nameof(tcpCanSend), () => tcpEvents.OnCanSend(new ConnectionIdEventParameters(id)));

        public void udpCreated(ulong id, NF_UDP_CONN_INFO pConnInfo) =>
            Run(nameof(udpCreated), () => udpEvents.OnCreated(new NetFilterSdkUdpSocketEventParameters(id, pConnInfo)));

        public void udpConnectRequest(ulong id, ref NF_UDP_CONN_REQUEST pConnReq)
        {
            var parameters = new NetFilterSdkUdpConnectionEventParameters(id, pConnReq);
            Run(nameof(udpConnectRequest), () => udpEvents.OnConnectRequest(parameters));
        }

        public void udpClosed(ulong id, NF_UDP_CONN_INFO pConnInfo) =>
            Run(nameof(udpClosed), () => udpEvents.OnClosed(new NetFilterSdkUdpSocketEventParameters(id, pConnInfo)));

        public void udpReceive(ulong id, IntPtr remoteAddress, IntPtr buf, int len, IntPtr options)
        {
            // The remote endpoint is null when the driver passes no address pointer.
            Run(nameof(udpReceive), () => udpEvents.OnReceive(new NetFilterSdkUdpDataEventParameters(id, ReadEndPoint(remoteAddress), Copy(buf, len))));
            Run(nameof(service.UdpPostReceive), () => service.UdpPostReceive(id, remoteAddress, buf, len, options));
        }

        public void udpSend(ulong id, IntPtr remoteAddress, IntPtr buf, int len, IntPtr options)
        {
            Run(nameof(udpSend), () => udpEvents.OnSend(new NetFilterSdkUdpDataEventParameters(id, ReadEndPoint(remoteAddress), Copy(buf, len))));
            Run(nameof(service.UdpPostSend), () => service.UdpPostSend(id, remoteAddress, buf, len, options));
        }

        public void udpCanReceive(ulong id) => Run(nameof(udpCanReceive), () => udpEvents.OnCanReceive(new ConnectionIdEventParameters(id)));

        public void udpCanSend(ulong id) => Run(nameof(udpCanSend), () => udpEvents.OnCanSend(new ConnectionIdEventParameters(id)));

        internal static byte[] Copy(IntPtr buffer, int length)
        {
            // A negative length gives an empty array. A zero pointer gives a zero-filled array, so
            // Copy(IntPtr.Zero, 4) returns 4 zero bytes.
            var data = new byte[Math.Max(length, 0)];
            if (buffer != IntPtr.Zero && data.Length > 0)
            {
                Marshal.Copy(buffer, data, 0, data.Length);
            }

            return data;
        }

        /// <summary>
        /// Nothing thrown here may reach the driver's thread: failures are logged.
        /// </summary>
        internal static void Run(string notification, Action action)
        {
            // Catches every exception type.
            try
            {
                action();
            }
            catch (Exception exception)
            {
                Logger.Error(exception, CultureInfo.InvariantCulture, "Handling {0} failed.", notification);
            }
        }

        private static IPEndPoint ReadEndPoint(IntPtr socketAddress)
        {
            // Always copies NF_MAX_ADDRESS_LENGTH bytes, whatever the address family.
            return socketAddress == IntPtr.Zero
                ? null
                : IPEndPointExtensions.CreateFromBytes(Copy(socketAddress, NF_CONSTANTS.NF_MAX_ADDRESS_LENGTH));
        }

        /// <summary>
        /// The endpoint as a native socket address: family, port in network byte order, address.
        /// </summary>
        private static byte[] ToSocketAddress(IPEndPoint endPoint, int length)
        {
            // Serialize gives a sockaddr: 16 bytes for IPv4 and 28 for IPv6.
            var socketAddress = endPoint.Serialize();
            // For example, an IPv4 endpoint written into a 28-byte field copies 16 bytes and
            // leaves the last 12 as zero.
            var bytes = new byte[Math.Max(length, socketAddress.Size)];
            for (var i = 0; i < socketAddress.Size; i++)
            {
                bytes[i] = socketAddress[i];
            }

            return bytes;
        }
    }
}
