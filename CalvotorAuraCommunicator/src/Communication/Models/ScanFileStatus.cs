using System.Runtime.InteropServices;

namespace Calvotor.Aura.Communicator.Communication.Models
{
    /// <summary>
    /// One verdict of the engine on a file: handed by value to the scan callback, and filled by
    /// <c>CheckForRansomware</c>. The strings are fixed inline buffers of the native struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct ScanFileStatus
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string FilePath;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string MalwareName;

        [MarshalAs(UnmanagedType.Bool)]
        public bool IsMalware;

        [MarshalAs(UnmanagedType.Bool)]
        public bool IsOnlineScanRequired;

        public ScanDetectionSource DetectionSource;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
        public string MD5Hash;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 65)]
        public string PEHash;

        [MarshalAs(UnmanagedType.Bool)]
        public bool IsDetectionUnsafe;

        [MarshalAs(UnmanagedType.Bool)]
        public bool IsScopeCancellable;

        public ScanFileType FileType;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string UnpackerType;

        public override string ToString() =>
            $"{nameof(ScanFileStatus)}: {FilePath}, {nameof(IsMalware)}={IsMalware}, {MalwareName}, {DetectionSource}, {MD5Hash}";
    }
}
