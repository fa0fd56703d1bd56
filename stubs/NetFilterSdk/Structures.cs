// Stand-in for the NetFilter SDK's interop structures and handler interfaces: the fields the
// program reads and writes, laid out as the driver API declares them.
using System;
using System.Runtime.InteropServices;

namespace Foundation.NetFilterSdk.Interop
{
    public enum NF_STATUS
    {
        NF_STATUS_SUCCESS = 0,
        NF_STATUS_FAIL = -1,
        NF_STATUS_INVALID_ENDPOINT_ID = -2,
        NF_STATUS_NOT_INITIALIZED = -3,
        NF_STATUS_IO_ERROR = -4,
        NF_STATUS_REBOOT_REQUIRED = -5
    }

    public static class NF_CONSTANTS
    {
        public const int NF_MAX_ADDRESS_LENGTH = 28;
        public const int NF_MAX_IP_ADDRESS_LENGTH = 16;
        public const int MAX_PATH = 260;
    }

    /// <summary>
    /// A filtering rule: what traffic it matches (zero fields match anything) and how it is
    /// handled (filteringFlag).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct NF_RULE_EX
    {
        public int protocol;
        public uint processId;
        public byte direction;
        public ushort localPort;
        public ushort remotePort;
        public ushort ip_family;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = NF_CONSTANTS.NF_MAX_IP_ADDRESS_LENGTH)]
        public byte[] localIpAddress;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = NF_CONSTANTS.NF_MAX_IP_ADDRESS_LENGTH)]
        public byte[] localIpAddressMask;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = NF_CONSTANTS.NF_MAX_IP_ADDRESS_LENGTH)]
        public byte[] remoteIpAddress;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = NF_CONSTANTS.NF_MAX_IP_ADDRESS_LENGTH)]
        public byte[] remoteIpAddressMask;
        public uint filteringFlag;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = NF_CONSTANTS.MAX_PATH)]
        public string processName;
        public ushort localPortRangeEnd;
        public ushort remotePortRangeEnd;
    }

    /// <summary>
    /// A binding rule: which local binds it matches and the address and port they are moved to.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct NF_BINDING_RULE
    {
        public int protocol;
        public uint processId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = NF_CONSTANTS.MAX_PATH)]
        public string processName;
        public ushort localPort;
        public ushort ip_family;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = NF_CONSTANTS.NF_MAX_IP_ADDRESS_LENGTH)]
        public byte[] localIpAddress;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = NF_CONSTANTS.NF_MAX_IP_ADDRESS_LENGTH)]
        public byte[] localIpAddressMask;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = NF_CONSTANTS.NF_MAX_IP_ADDRESS_LENGTH)]
        public byte[] newLocalIpAddress;
        public ushort newLocalPort;
        public uint filteringFlag;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NF_TCP_CONN_INFO
    {
        public uint filteringFlag;
        public uint processId;
        public byte direction;
        public ushort ip_family;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = NF_CONSTANTS.NF_MAX_ADDRESS_LENGTH)]
        public byte[] localAddress;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = NF_CONSTANTS.NF_MAX_ADDRESS_LENGTH)]
        public byte[] remoteAddress;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NF_UDP_CONN_INFO
    {
        public uint processId;
        public ushort ip_family;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = NF_CONSTANTS.NF_MAX_ADDRESS_LENGTH)]
        public byte[] localAddress;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NF_UDP_CONN_REQUEST
    {
        public uint filteringFlag;
        public uint processId;
        public ushort ip_family;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = NF_CONSTANTS.NF_MAX_ADDRESS_LENGTH)]
        public byte[] localAddress;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = NF_CONSTANTS.NF_MAX_ADDRESS_LENGTH)]
        public byte[] remoteAddress;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NF_IP_PACKET_OPTIONS
    {
        public ushort ip_family;
        public uint ipHeaderSize;
        public uint compartmentId;
        public uint interfaceIndex;
        public uint subInterfaceIndex;
        public uint flags;
    }

    /// <summary>
    /// Receives the driver's TCP and UDP notifications.
    /// </summary>
    public interface NF_EventHandler
    {
        void threadStart();

        void threadEnd();

        void tcpConnectRequest(ulong id, ref NF_TCP_CONN_INFO pConnInfo);

        void tcpConnected(ulong id, NF_TCP_CONN_INFO pConnInfo);

        void tcpClosed(ulong id, NF_TCP_CONN_INFO pConnInfo);

        void tcpReceive(ulong id, IntPtr buf, int len);

        void tcpSend(ulong id, IntPtr buf, int len);

        void tcpCanReceive(ulong id);

        void tcpCanSend(ulong id);

        void udpCreated(ulong id, NF_UDP_CONN_INFO pConnInfo);

        void udpConnectRequest(ulong id, ref NF_UDP_CONN_REQUEST pConnReq);

        void udpClosed(ulong id, NF_UDP_CONN_INFO pConnInfo);

        void udpReceive(ulong id, IntPtr remoteAddress, IntPtr buf, int len, IntPtr options);

        void udpSend(ulong id, IntPtr remoteAddress, IntPtr buf, int len, IntPtr options);

        void udpCanReceive(ulong id);

        void udpCanSend(ulong id);
    }

    /// <summary>
    /// Receives the driver's IP packet notifications.
    /// </summary>
    public interface NF_IPEventHandler
    {
        void ipReceive(IntPtr buf, int len, ref NF_IP_PACKET_OPTIONS options);

        void ipSend(IntPtr buf, int len, ref NF_IP_PACKET_OPTIONS options);
    }
}
