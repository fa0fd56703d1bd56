using System.Runtime.InteropServices;

namespace Calvotor.Aura.Communicator.Communication.Models
{
    /// <summary>
    /// A USB drive as the engine lists it: its drive and its serial number.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct USBDeviceData
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string USBDrive;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string USBSerialNumber;

        public USBDeviceData(string usbDrive, string usbSerialNumber)
        {
            USBDrive = usbDrive;
            USBSerialNumber = usbSerialNumber;
        }

        public override string ToString() => $"{USBDrive} ({USBSerialNumber})";
    }
}
