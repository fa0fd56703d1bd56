using System.Runtime.InteropServices;
using Suite.Common.Av.Communication;

namespace Calvotor.Aura.Communicator.Communication.Models
{
    /// <summary>
    /// What the USB monitor reports for a drive: the action it took and the drive.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct USBScanActionData
    {
        public USBScanActionStatus USBAction;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string Drive;

        public override string ToString() => $"{USBAction}: {Drive}";
    }
}
