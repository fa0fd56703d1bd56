using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Foundation.Common.Power
{
    /// <summary>
    /// What the machine's power hardware offers, read once when created.
    /// </summary>
    public sealed class PowerCapabilities
    {
        /// <exception cref="Win32Exception">The capabilities cannot be read.</exception>
        public PowerCapabilities()
        {
            var capabilities = new SYSTEM_POWER_CAPABILITIES();
            // SetLastError = true on the import lets GetLastWin32Error read the error this call
            // left.
            if (!GetPwrCapabilities(ref capabilities))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            // Only these two values are kept; the rest of the struct is read and dropped.
            LidPresent = capabilities.LidPresent;
            SystemBatteriesPresent = capabilities.SystemBatteriesPresent;
        }

        public bool LidPresent { get; }

        public bool SystemBatteriesPresent { get; }

        /// <summary>
        /// The native call returns a one-byte BOOLEAN, hence U1.
        /// </summary>
        [DllImport("powrprof.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool GetPwrCapabilities(ref SYSTEM_POWER_CAPABILITIES capabilities);

        /// <summary>
        /// Field order and sizes must match the native SYSTEM_POWER_CAPABILITIES exactly. The
        /// system writes the whole struct, so dropping or reordering any field, even an unused one,
        /// moves LidPresent and SystemBatteriesPresent.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SYSTEM_POWER_CAPABILITIES
        {
            /// <summary>
            /// Each native BOOLEAN is one byte; without U1 a bool marshals as four bytes and shifts
            /// every later field.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)] public bool PowerButtonPresent;
            [MarshalAs(UnmanagedType.U1)] public bool SleepButtonPresent;
            [MarshalAs(UnmanagedType.U1)] public bool LidPresent;
            [MarshalAs(UnmanagedType.U1)] public bool SystemS1;
            [MarshalAs(UnmanagedType.U1)] public bool SystemS2;
            [MarshalAs(UnmanagedType.U1)] public bool SystemS3;
            [MarshalAs(UnmanagedType.U1)] public bool SystemS4;
            [MarshalAs(UnmanagedType.U1)] public bool SystemS5;
            [MarshalAs(UnmanagedType.U1)] public bool HiberFilePresent;
            [MarshalAs(UnmanagedType.U1)] public bool FullWake;
            [MarshalAs(UnmanagedType.U1)] public bool VideoDimPresent;
            [MarshalAs(UnmanagedType.U1)] public bool ApmPresent;
            [MarshalAs(UnmanagedType.U1)] public bool UpsPresent;
            [MarshalAs(UnmanagedType.U1)] public bool ThermalControl;
            [MarshalAs(UnmanagedType.U1)] public bool ProcessorThrottle;
            public byte ProcessorMinThrottle;
            public byte ProcessorMaxThrottle;
            [MarshalAs(UnmanagedType.U1)] public bool FastSystemS4;
            [MarshalAs(UnmanagedType.U1)] public bool Hiberboot;
            [MarshalAs(UnmanagedType.U1)] public bool WakeAlarmPresent;
            [MarshalAs(UnmanagedType.U1)] public bool AoAc;
            [MarshalAs(UnmanagedType.U1)] public bool DiskSpinDown;
            public byte HiberFileType;
            [MarshalAs(UnmanagedType.U1)] public bool AoAcConnectivitySupported;
            /// <summary>
            /// Exactly six padding bytes; SizeConst must stay 6 to keep the later fields in place.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)] public byte[] spare3;
            [MarshalAs(UnmanagedType.U1)] public bool SystemBatteriesPresent;
            [MarshalAs(UnmanagedType.U1)] public bool BatteriesAreShortTerm;
            /// <summary>
            /// Three scales held inline, each two uints.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)] public BATTERY_REPORTING_SCALE[] BatteryScale;
            public int AcOnLineWake;
            public int SoftLidWake;
            public int RtcWake;
            public int MinDeviceWakeState;
            public int DefaultLowLatencyWake;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct BATTERY_REPORTING_SCALE
        {
            public uint Granularity;
            public uint Capacity;
        }
    }
}
