using System;
using System.Runtime.InteropServices;

namespace Foundation.Installer.Bootstrapper.Interop
{
    /// <summary>
    /// WINTRUST_DATA for checking one file without UI or revocation checks. The file info is
    /// copied to native memory, freed when disposed.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal sealed class WinTrustData : IDisposable
    {
        /// <summary>
        /// Field order and types must stay as they are, because sequential layout maps them onto
        /// the native WINTRUST_DATA fields. The size is measured from this class, so any field
        /// added here changes it.
        /// </summary>
        private readonly uint _structSize = (uint)Marshal.SizeOf(typeof(WinTrustData));
        private readonly IntPtr _policyCallbackData = IntPtr.Zero;
        private readonly IntPtr _sipClientData = IntPtr.Zero;
        private readonly WinTrustDataUIChoice _uiChoice = WinTrustDataUIChoice.None;
        private readonly WinTrustDataRevocationChecks _revocationChecks = WinTrustDataRevocationChecks.None;
        private readonly WinTrustDataChoice _unionChoice = WinTrustDataChoice.File;
        private IntPtr _fileInfo;
        private readonly WinTrustDataStateAction _stateAction = WinTrustDataStateAction.Ignore;
        private readonly IntPtr _stateData = IntPtr.Zero;
        private readonly IntPtr _urlReference = IntPtr.Zero;
        /// <summary>
        /// Left at 0, so no provider flags are passed.
        /// </summary>
        private readonly uint _provFlags;
        private readonly WinTrustDataUIContext _uiContext = WinTrustDataUIContext.Execute;

        public WinTrustData(WinTrustFileInfo fileInfo)
        {
            // Holds a copy of the file info's fields, including its path pointer. The file info
            // must therefore stay undisposed for as long as this structure is used.
            _fileInfo = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(WinTrustFileInfo)));
            // false is passed because the block was just allocated and holds no old structure to
            // free.
            Marshal.StructureToPtr(fileInfo, _fileInfo, false);
        }

        public void Dispose()
        {
            // The pointer is zeroed after freeing, so a second Dispose does nothing.
            if (_fileInfo != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(_fileInfo);
                _fileInfo = IntPtr.Zero;
            }
        }
    }
}
