using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using Foundation.Annotations;

namespace Foundation.Common.Networking
{
    /// <summary>
    /// The unicast address table of the Windows IP helper API.
    /// </summary>
    public static class UnicastIPAddress
    {
        /// <summary>
        /// Receives one change of the unicast address table; the row is empty for the initial
        /// notification.
        /// </summary>
        public delegate void UnicastIPAddressChangeCallback(IntPtr context, UnicastIPAddressRow row, MibNotificationType type);

        /// <summary>
        /// Reads the row with the same address and interface again.
        /// </summary>
        public static UnicastIPAddressRow GetUnicastIPAddressEntry([NotNull] UnicastIPAddressRow row)
        {
            Check.NotNull(row, nameof(row));
            var native = row.Native;
            IpHelperNative.Check(IpHelperNative.GetUnicastIpAddressEntry(ref native));
            return new UnicastIPAddressRow(native);
        }

        /// <summary>
        /// Calls back on every change of the table until the returned handle is disposed.
        /// </summary>
        public static SafeHandle NotifyUnicastIPAddressChange(AddressFamily family, [NotNull] UnicastIPAddressChangeCallback callback, object context, bool initialNotification)
        {
            Check.NotNull(callback, nameof(callback));
            return MibNotificationHandle.Register(
                IpHelperNative.NotifyUnicastIpAddressChange,
                family,
                (callerContext, row, type) => callback(callerContext, new UnicastIPAddressRow(Read(row)), type),
                context,
                initialNotification);
        }

        private static IpHelperNative.MIB_UNICASTIPADDRESS_ROW Read(IntPtr row) =>
            row == IntPtr.Zero
                ? new IpHelperNative.MIB_UNICASTIPADDRESS_ROW()
                : (IpHelperNative.MIB_UNICASTIPADDRESS_ROW)Marshal.PtrToStructure(row, typeof(IpHelperNative.MIB_UNICASTIPADDRESS_ROW));
    }
}
