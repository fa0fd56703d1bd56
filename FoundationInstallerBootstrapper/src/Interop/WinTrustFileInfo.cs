using System;
using System.Runtime.InteropServices;

namespace Foundation.Installer.Bootstrapper.Interop
{
    /// <summary>
    /// WINTRUST_FILE_INFO: names the file WinVerifyTrust checks. The path lives in native memory
    /// until disposed.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal sealed class WinTrustFileInfo : IDisposable
    {
        /// <summary>
        /// Fields follow WINTRUST_FILE_INFO order, so reordering them changes what the native side
        /// reads.
        /// </summary>
        private readonly uint _structSize = (uint)Marshal.SizeOf(typeof(WinTrustFileInfo));
        /// <summary>
        /// Kept as a pointer so the path sits at a fixed native address that WinTrustData copies by
        /// value.
        /// </summary>
        private IntPtr _filePath;
        private readonly IntPtr _file = IntPtr.Zero;
        private readonly IntPtr _knownSubject = IntPtr.Zero;

        public WinTrustFileInfo(string filePath)
        {
            _filePath = Marshal.StringToCoTaskMemUni(filePath);
        }

        public void Dispose()
        {
            // Zeroing makes repeated Dispose calls harmless.
            if (_filePath != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(_filePath);
                _filePath = IntPtr.Zero;
            }
        }
    }
}
