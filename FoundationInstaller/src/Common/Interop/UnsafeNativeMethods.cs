using System;
using System.Runtime.InteropServices;

namespace Foundation.Installer.Common.Interop
{
    internal static class UnsafeNativeMethods
    {
        /// <summary>
        /// Turns off file system redirection for the calling thread of a WOW64 process.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool Wow64DisableWow64FsRedirection(ref IntPtr oldValue);

        /// <summary>
        /// Restores the redirection that the disable call turned off, from the value it returned.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool Wow64RevertWow64FsRedirection(IntPtr oldValue);
    }
}
