using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace Foundation.Common.Networking
{
    /// <summary>
    /// Declarations of the Windows IP helper API (iphlpapi.dll) used by the routing table, the IP
    /// interface table and the unicast address table.
    /// </summary>
    internal static class IpHelperNative
    {
        private const string IpHlpApi = "iphlpapi.dll";

        internal const int NO_ERROR = 0;
        /// <summary>
        /// Same code as Win32Error.ERROR_NOT_FOUND.
        /// </summary>
        internal const int ERROR_NOT_FOUND = 1168;

        /// <summary>
        /// The union of sockaddr_in and sockaddr_in6, 28 bytes in all. It holds the family, the
        /// port in network order, then the IPv6 layout; IPv4 uses the 4 bytes after the port.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct SOCKADDR_INET
        {
            public ushort Family;
            public ushort Port;
            public uint Data0; // IPv4 address, or IPv6 flow information
            public uint Data1; // IPv6 address, 16 bytes
            public uint Data2;
            public uint Data3;
            public uint Data4;
            public uint ScopeId;

            public static SOCKADDR_INET FromAddress(IPAddress address)
            {
                var result = new SOCKADDR_INET();
                // A null address gives an all-zero struct, family 0, which ToAddress turns back
                // into null. The port always stays 0.
                if (address == null)
                {
                    return result;
                }

                var bytes = address.GetAddressBytes();
                if (address.AddressFamily == AddressFamily.InterNetwork)
                {
                    result.Family = (ushort)AddressFamily.InterNetwork;
                    // BitConverter and the struct both use host byte order, so the address bytes
                    // land in memory unchanged, in network order.
                    result.Data0 = BitConverter.ToUInt32(bytes, 0);
                }
                else
                {
                    result.Family = (ushort)AddressFamily.InterNetworkV6;
                    result.Data1 = BitConverter.ToUInt32(bytes, 0);
                    result.Data2 = BitConverter.ToUInt32(bytes, 4);
                    result.Data3 = BitConverter.ToUInt32(bytes, 8);
                    result.Data4 = BitConverter.ToUInt32(bytes, 12);
                    // ScopeId is a long; the cast keeps its low 32 bits.
                    result.ScopeId = (uint)address.ScopeId;
                }

                return result;
            }

            public IPAddress ToAddress()
            {
                // Any other family, including the 0 of an empty row, gives null.
                switch ((AddressFamily)Family)
                {
                    case AddressFamily.InterNetwork:
                        return new IPAddress(BitConverter.GetBytes(Data0));
                    case AddressFamily.InterNetworkV6:
                        var bytes = new byte[16];
                        Buffer.BlockCopy(BitConverter.GetBytes(Data1), 0, bytes, 0, 4);
                        Buffer.BlockCopy(BitConverter.GetBytes(Data2), 0, bytes, 4, 4);
                        Buffer.BlockCopy(BitConverter.GetBytes(Data3), 0, bytes, 8, 4);
                        Buffer.BlockCopy(BitConverter.GetBytes(Data4), 0, bytes, 12, 4);
                        return new IPAddress(bytes, ScopeId);
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// The single byte is followed by padding to 32 bytes, as in the native struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct IP_ADDRESS_PREFIX
        {
            public SOCKADDR_INET Prefix;
            public byte PrefixLength;
        }

        /// <summary>
        /// Field order and types must match the native struct exactly. Marshal.SizeOf is the row
        /// stride in ReadTable, so any drift misreads every row after the first.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct MIB_IPINTERFACE_ROW
        {
            public ushort Family;
            /// <summary>
            /// Sequential layout inserts padding after Family to align the 64-bit LUID, as the
            /// native struct does.
            /// </summary>
            public ulong InterfaceLuid;
            public uint InterfaceIndex;
            public uint MaxReassemblySize;
            public ulong InterfaceIdentifier;
            public uint MinRouterAdvertisementInterval;
            public uint MaxRouterAdvertisementInterval;
            public byte AdvertisingEnabled;
            public byte ForwardingEnabled;
            public byte WeakHostSend;
            public byte WeakHostReceive;
            public byte UseAutomaticMetric;
            public byte UseNeighborUnreachabilityDetection;
            public byte ManagedAddressConfigurationSupported;
            public byte OtherStatefulConfigurationSupported;
            public byte AdvertiseDefaultRoute;
            public int RouterDiscoveryBehavior;
            public uint DadTransmits;
            public uint BaseReachableTime;
            public uint RetransmitTime;
            public uint PathMtuDiscoveryTimeout;
            public int LinkLocalAddressBehavior;
            public uint LinkLocalAddressTimeout;
            /// <summary>
            /// ScopeLevelCount entries; the array must hold 16 elements when marshalled to native.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public uint[] ZoneIndices;
            public uint SitePrefixLength;
            public uint Metric;
            public uint NlMtu;
            public byte Connected;
            public byte SupportsWakeUpPatterns;
            public byte SupportsNeighborDiscovery;
            public byte SupportsRouterDiscovery;
            public uint ReachableTime;
            public byte TransmitOffload;
            public byte ReceiveOffload;
            public byte DisableDefaultRoutes;
        }

        /// <summary>
        /// Holds a 64-bit LUID, so its table rows start at offset 8. Byte fields such as
        /// SitePrefixLength are followed by alignment padding, as natively.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct MIB_IPFORWARD_ROW2
        {
            public ulong InterfaceLuid;
            public uint InterfaceIndex;
            public IP_ADDRESS_PREFIX DestinationPrefix;
            public SOCKADDR_INET NextHop;
            public byte SitePrefixLength;
            public uint ValidLifetime;
            public uint PreferredLifetime;
            public uint Metric;
            /// <summary>
            /// Protocol and Origin are native enums, 4 bytes each.
            /// </summary>
            public int Protocol;
            public byte Loopback;
            public byte AutoconfigureAddress;
            public byte Publish;
            public byte Immortal;
            public uint Age;
            public int Origin;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct MIB_UNICASTIPADDRESS_ROW
        {
            public SOCKADDR_INET Address;
            public ulong InterfaceLuid;
            public uint InterfaceIndex;
            public int PrefixOrigin;
            public int SuffixOrigin;
            public uint ValidLifetime;
            public uint PreferredLifetime;
            public byte OnLinkPrefixLength;
            public byte SkipAsSource;
            public int DadState;
            public uint ScopeId;
            /// <summary>
            /// A LARGE_INTEGER, so the row is aligned to 8 bytes.
            /// </summary>
            public long CreationTimeStamp;
        }

        /// <summary>
        /// Has no 64-bit field, so its table rows start at offset 4.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct MIB_IFSTACK_ROW
        {
            public uint HigherLayerInterfaceIndex;
            public uint LowerLayerInterfaceIndex;
        }

        /// <summary>
        /// The native side keeps the delegate only as a pointer. The delegate must stay reachable
        /// while registered, or the call lands in a collected delegate.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        internal delegate void ChangeCallback(IntPtr callerContext, IntPtr row, MibNotificationType notificationType);

        /// <summary>
        /// The table must be freed with FreeMibTable, which ReadTable does.
        /// </summary>
        [DllImport(IpHlpApi)]
        internal static extern int GetIpInterfaceTable(ushort family, out IntPtr table);

        [DllImport(IpHlpApi)]
        internal static extern int GetIpInterfaceEntry(ref MIB_IPINTERFACE_ROW row);

        /// <summary>
        /// initialNotification is a one-byte BOOLEAN. The handle stays valid until it is passed to
        /// CancelMibChangeNotify2.
        /// </summary>
        [DllImport(IpHlpApi)]
        internal static extern int NotifyIpInterfaceChange(ushort family, ChangeCallback callback, IntPtr callerContext, [MarshalAs(UnmanagedType.U1)] bool initialNotification, out IntPtr notificationHandle);

        [DllImport(IpHlpApi)]
        internal static extern int GetIpForwardTable2(ushort family, out IntPtr table);

        [DllImport(IpHlpApi)]
        internal static extern int GetIpForwardEntry2(ref MIB_IPFORWARD_ROW2 row);

        /// <summary>
        /// Sets the row's fields to their defaults; a row built for CreateIpForwardEntry2 is
        /// initialized with it first.
        /// </summary>
        [DllImport(IpHlpApi)]
        internal static extern void InitializeIpForwardEntry(ref MIB_IPFORWARD_ROW2 row);

        [DllImport(IpHlpApi)]
        internal static extern int CreateIpForwardEntry2(ref MIB_IPFORWARD_ROW2 row);

        [DllImport(IpHlpApi)]
        internal static extern int DeleteIpForwardEntry2(ref MIB_IPFORWARD_ROW2 row);

        [DllImport(IpHlpApi)]
        internal static extern int NotifyRouteChange2(ushort family, ChangeCallback callback, IntPtr callerContext, [MarshalAs(UnmanagedType.U1)] bool initialNotification, out IntPtr notificationHandle);

        [DllImport(IpHlpApi)]
        internal static extern int GetUnicastIpAddressEntry(ref MIB_UNICASTIPADDRESS_ROW row);

        [DllImport(IpHlpApi)]
        internal static extern int NotifyUnicastIpAddressChange(ushort family, ChangeCallback callback, IntPtr callerContext, [MarshalAs(UnmanagedType.U1)] bool initialNotification, out IntPtr notificationHandle);

        [DllImport(IpHlpApi)]
        internal static extern int CancelMibChangeNotify2(IntPtr notificationHandle);

        [DllImport(IpHlpApi)]
        internal static extern void FreeMibTable(IntPtr memory);

        /// <summary>
        /// The destination is a sockaddr; the SOCKADDR_INET layout serves both families.
        /// </summary>
        [DllImport(IpHlpApi)]
        internal static extern int GetBestInterfaceEx(ref SOCKADDR_INET destinationAddress, out uint bestIfIndex);

        [DllImport(IpHlpApi)]
        internal static extern int GetIfStackTable(out IntPtr table);

        [DllImport(IpHlpApi)]
        internal static extern int ConvertInterfaceIndexToLuid(uint interfaceIndex, out ulong interfaceLuid);

        /// <summary>
        /// The LUID is passed by reference because the native function takes a pointer to it.
        /// </summary>
        [DllImport(IpHlpApi)]
        internal static extern int ConvertInterfaceLuidToGuid(ref ulong interfaceLuid, out Guid interfaceGuid);

        [DllImport(IpHlpApi)]
        internal static extern int ConvertInterfaceGuidToLuid(ref Guid interfaceGuid, out ulong interfaceLuid);

        [DllImport(IpHlpApi)]
        internal static extern int ConvertInterfaceLuidToIndex(ref ulong interfaceLuid, out uint interfaceIndex);

        /// <summary>
        /// Throws a <see cref="NetworkInformationException"/> (a <see cref="System.ComponentModel.Win32Exception"/>)
        /// carrying the error code when a call failed.
        /// </summary>
        internal static void Check(int error)
        {
            // Only NO_ERROR passes; ERROR_NOT_FOUND throws too.
            if (error != NO_ERROR)
            {
                throw new NetworkInformationException(error);
            }
        }

        /// <summary>
        /// Reads the rows of a MIB table (a ULONG count, then the rows from firstRowOffset: 8 for
        /// rows holding a LUID, 4 otherwise) and frees the table.
        /// </summary>
        internal static T[] ReadTable<T>(IntPtr table, int firstRowOffset)
        {
            try
            {
                // The count comes first; the row stride is the managed size, which matches native
                // only while the struct layouts match.
                var count = Marshal.ReadInt32(table);
                var rowSize = Marshal.SizeOf(typeof(T));
                var rows = new T[count];
                for (var i = 0; i < count; i++)
                {
                    // The offset is computed in 64 bits. Example: MIB_IFSTACK_ROW is 8 bytes at
                    // offset 4, so row 2 starts at 4 + 2 * 8 = 20.
                    rows[i] = (T)Marshal.PtrToStructure(new IntPtr(table.ToInt64() + firstRowOffset + (long)i * rowSize), typeof(T));
                }

                return rows;
            }
            finally
            {
                // The table is freed even when reading throws. The rows are managed copies, so
                // nothing refers to the table afterwards.
                FreeMibTable(table);
            }
        }
    }
}
