/*
 * Nine int fields laid out sequentially and passed by ref to the native GetUSBSettings and
 * SetUSBSettings, so field order and types must match the native layout.
 */
using Calvotor.Aura.Communicator.Models;
using Foundation.Common;
using System.Runtime.InteropServices;

namespace Calvotor.Aura.Communicator.Communication.Models
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct USBManagerData
    {
        public int ScanRemovable;
        public int AutoManualScan;
        public int TotalBlock;
        public int AutoRunINFBlock;
        public int ReadBlock;
        public int WriteBlock;
        public int ExecuteBlock;
        public int USBWhiteList;
        public int ActivityLog;
    }
}
