using System.Runtime.InteropServices;

namespace Calvotor.Aura.Communicator.Communication.Models
{
    /// <summary>
    /// What the engine is asked to scan: one file, by which scanner and for which kind of access.
    /// Passed by value to <c>ScanFile</c>; the path is marshalled as a wide string.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct ScanInfo
    {
        public ScannerType ScannerType;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string Path;

        public ScannerCallType ScannerCallType;

        public override string ToString() => $"{nameof(ScanInfo)}: {ScannerType}, {ScannerCallType}, {Path}";
    }
}
