using System;
using System.Runtime.InteropServices;

namespace Foundation.Common.Power
{
    /// <summary>
    /// Restarts or shuts down the machine.
    /// </summary>
    public static class ShutdownHelper
    {
        /// <summary>
        /// Win32 flag and reason values, combined bitwise below.
        /// </summary>
        private const uint EWX_SHUTDOWN = 0x00000001;
        private const uint EWX_REBOOT = 0x00000002;
        private const uint EWX_FORCE = 0x00000004;
        private const uint EWX_POWEROFF = 0x00000008;
        /// <summary>
        /// Together with the planned flag, this marks the shutdown as a planned one started by an
        /// application.
        /// </summary>
        private const uint SHTDN_REASON_MAJOR_APPLICATION = 0x00040000;
        private const uint SHTDN_REASON_FLAG_PLANNED = 0x80000000;
        private const uint TOKEN_ADJUST_PRIVILEGES = 0x0020;
        private const uint TOKEN_QUERY = 0x0008;
        private const uint SE_PRIVILEGE_ENABLED = 0x00000002;
        /// <summary>
        /// Returned when a library or entry point is missing, so callers get an error code rather
        /// than an exception.
        /// </summary>
        private const int ERROR_CALL_NOT_IMPLEMENTED = 120;

        /// <param name="force">Close applications without letting them refuse.</param>
        /// <returns>0 when the restart was started, else the system error code.</returns>
        public static int Reboot(bool force) => ExitWindows(EWX_REBOOT | (force ? EWX_FORCE : 0));

        /// <param name="force">Close applications without letting them refuse.</param>
        /// <returns>0 when the shutdown was started, else the system error code.</returns>
        public static int Shutdown(bool force) => ExitWindows(EWX_SHUTDOWN | EWX_POWEROFF | (force ? EWX_FORCE : 0));

        private static int ExitWindows(uint flags)
        {
            try
            {
                // The shutdown privilege must be enabled in the process token first, or
                // ExitWindowsEx fails.
                var error = EnableShutdownPrivilege();
                if (error != 0)
                {
                    return error;
                }

                // A true result only means the shutdown was started; the call returns before the
                // system goes down.
                return ExitWindowsEx(flags, SHTDN_REASON_MAJOR_APPLICATION | SHTDN_REASON_FLAG_PLANNED) ? 0 : Marshal.GetLastWin32Error();
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                return ERROR_CALL_NOT_IMPLEMENTED;
            }
        }

        private static int EnableShutdownPrivilege()
        {
            if (!OpenProcessToken(GetCurrentProcess(), TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, out var token))
            {
                return Marshal.GetLastWin32Error();
            }

            try
            {
                var privileges = new TOKEN_PRIVILEGES { PrivilegeCount = 1, Attributes = SE_PRIVILEGE_ENABLED };
                // The lookup writes the LUID straight into the struct's Luid field.
                if (!LookupPrivilegeValue(null, "SeShutdownPrivilege", out privileges.Luid))
                {
                    return Marshal.GetLastWin32Error();
                }

                // A true result alone does not prove the privilege was granted.
                if (!AdjustTokenPrivileges(token, false, ref privileges, 0, IntPtr.Zero, IntPtr.Zero))
                {
                    return Marshal.GetLastWin32Error();
                }

                // On success the last error is 0 only when the privilege was really enabled. Any
                // other code, such as "not all assigned" for a token without the privilege, goes
                // back to the caller and stops the shutdown.
                return Marshal.GetLastWin32Error();
            }
            finally
            {
                // The token is closed on every path, including the early error returns.
                CloseHandle(token);
            }
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool ExitWindowsEx(uint flags, uint reason);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetCurrentProcess();

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool OpenProcessToken(IntPtr process, uint desiredAccess, out IntPtr token);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LookupPrivilegeValue(string? systemName, string name, out long luid);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool AdjustTokenPrivileges(IntPtr token, bool disableAll, ref TOKEN_PRIVILEGES newState, int bufferLength, IntPtr previousState, IntPtr returnLength);

        /// <summary>
        /// Pack = 4 puts Luid at offset 4, right after PrivilegeCount, as in the native struct with
        /// one entry. Default packing would put it at offset 8.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct TOKEN_PRIVILEGES
        {
            /// <summary>
            /// With PrivilegeCount 1 the system reads exactly one Luid and Attributes pair.
            /// </summary>
            public int PrivilegeCount;
            public long Luid;
            public uint Attributes;
        }
    }
}
