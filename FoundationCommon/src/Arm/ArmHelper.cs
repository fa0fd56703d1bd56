using System;
using System.Runtime.InteropServices;

namespace Foundation.Common.Arm
{
    public static class ArmHelper
    {
        private const ushort IMAGE_FILE_MACHINE_ARM = 0x01c0;
        private const ushort IMAGE_FILE_MACHINE_ARMNT = 0x01c4;
        private const ushort IMAGE_FILE_MACHINE_ARM64 = 0xAA64;

        /// <summary>
        /// Detected once, on first use; every later call gets the same answer.
        /// </summary>
        private static readonly Lazy<bool> s_isArmMachine = new Lazy<bool>(DetectArmMachine);

        /// <summary>
        /// True when the machine's processor is an ARM one, even when this process runs emulated.
        /// </summary>
        public static bool IsArmMachine() => s_isArmMachine.Value;

        private static bool DetectArmMachine()
        {
            try
            {
                using var process = System.Diagnostics.Process.GetCurrentProcess();
                // Asks for the native processor of the machine, which holds even when this process
                // runs emulated.
                if (IsWow64Process2(process.Handle, out _, out var nativeMachine))
                {
                    return nativeMachine == IMAGE_FILE_MACHINE_ARM64 || nativeMachine == IMAGE_FILE_MACHINE_ARM || nativeMachine == IMAGE_FILE_MACHINE_ARMNT;
                }
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
            }

            // Reached when the call is absent from kernel32 or returns false. Exceptions other
            // than the two caught still propagate.
            var architecture = RuntimeInformation.OSArchitecture;
            return architecture == Architecture.Arm || architecture == Architecture.Arm64;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool IsWow64Process2(IntPtr process, out ushort processMachine, out ushort nativeMachine);
    }
}
