using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using Foundation.Annotations;

namespace Foundation.Common.Networking
{
    /// <summary>
    /// The IP interface table of the Windows IP helper API.
    /// </summary>
    public static class IPInterface
    {
        /// <summary>
        /// Receives one change of the IP interface table; the row is empty for the initial
        /// notification.
        /// </summary>
        public delegate void IPInterfaceChangeCallback(IntPtr context, IPInterfaceRow row, MibNotificationType type);

        /// <summary>
        /// Every row of the table for the family; <see cref="AddressFamily.Unspecified"/> gives
        /// the rows of both IPv4 and IPv6. A system without the IP helper (Mono off Windows) has no
        /// rows.
        /// </summary>
        public static IPInterfaceRow[] EnumIPInterfaceTable(AddressFamily family)
        {
            IntPtr table;
            try
            {
                IpHelperNative.Check(IpHelperNative.GetIpInterfaceTable((ushort)family, out table));
            }
            catch (DllNotFoundException)
            {
                return Array.Empty<IPInterfaceRow>();
            }

            return Array.ConvertAll(IpHelperNative.ReadTable<IpHelperNative.MIB_IPINTERFACE_ROW>(table, 8), row => new IPInterfaceRow(row));
        }

        /// <summary>
        /// Reads the current state of the row's interface and family again.
        /// </summary>
        public static IPInterfaceRow GetInterface([NotNull] IPInterfaceRow row)
        {
            Check.NotNull(row, nameof(row));
            return GetInterfaceInfo(row.InterfaceIndex, row.Family);
        }

        public static IPInterfaceRow GetInterfaceInfo(NetworkInterfaceIndex interfaceIndex, AddressFamily family)
        {
            var native = new IpHelperNative.MIB_IPINTERFACE_ROW
            {
                Family = (ushort)family,
                InterfaceIndex = interfaceIndex.Value,
                ZoneIndices = new uint[16]
            };
            IpHelperNative.Check(IpHelperNative.GetIpInterfaceEntry(ref native));
            return new IPInterfaceRow(native);
        }

        /// <summary>
        /// Calls back on every change of the table until the returned handle is disposed.
        /// </summary>
        public static SafeHandle NotifyIpInterfaceChange(AddressFamily family, [NotNull] IPInterfaceChangeCallback callback, object context, bool initialNotification)
        {
            Check.NotNull(callback, nameof(callback));
            return MibNotificationHandle.Register(
                IpHelperNative.NotifyIpInterfaceChange,
                family,
                (callerContext, row, type) => callback(callerContext, new IPInterfaceRow(Read(row)), type),
                context,
                initialNotification);
        }

        private static IpHelperNative.MIB_IPINTERFACE_ROW Read(IntPtr row) =>
            row == IntPtr.Zero
                ? new IpHelperNative.MIB_IPINTERFACE_ROW { ZoneIndices = new uint[16] }
                : (IpHelperNative.MIB_IPINTERFACE_ROW)Marshal.PtrToStructure(row, typeof(IpHelperNative.MIB_IPINTERFACE_ROW));
    }
}
