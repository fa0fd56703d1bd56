using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Foundation.Common.Interop
{
    /// <summary>
    /// An open handle to a process, allowed to query its limited information.
    /// </summary>
    public sealed class ProcessHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// The interop marshaller needs a parameterless constructor to create a SafeHandle type.
        /// </summary>
        private ProcessHandle()
            : base(true)
        {
        }

        private ProcessHandle(IntPtr handle)
            : base(true)
        {
            SetHandle(handle);
        }

        /// <exception cref="Win32Exception">The process cannot be opened, or the system has no such call.</exception>
        public static ProcessHandle FromCurrent()
        {
            IntPtr handle;
            try
            {
                // Limited query access is requested, which is enough for the image name and the
                // process times.
                handle = ProcessNativeMethods.OpenProcess(ProcessNativeMethods.PROCESS_QUERY_LIMITED_INFORMATION, false, System.Diagnostics.Process.GetCurrentProcess().Id);
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                throw new Win32Exception(ProcessNativeMethods.ERROR_CALL_NOT_IMPLEMENTED, e.Message);
            }

            // Zero means failure. The last error is read before anything else can overwrite it.
            if (handle == IntPtr.Zero)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            return new ProcessHandle(handle);
        }

        /// <summary>
        /// Called only for a valid handle, since the base class treats both 0 and -1 as invalid.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return ProcessNativeMethods.CloseHandle(handle);
        }
    }
}
