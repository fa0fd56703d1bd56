using System.Runtime.InteropServices;

namespace Calvotor.Aura.Communicator.Communication.Models
{
    /// <summary>
    /// A file access the on-access driver asks about, handed by value to the scan callback.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct RealtimeNotification
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string FileName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string ProcessName;

        public uint ProcessID;

        public TypeOfCall CallType;

        public override string ToString() => $"{CallType}: {FileName} by {ProcessName} ({ProcessID})";
    }
}
