using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Foundation.Common.Interop
{
    /// <summary>
    /// kernel32 and psapi calls about processes.
    /// </summary>
    internal static class ProcessNativeMethods
    {
        public const uint PROCESS_QUERY_LIMITED_INFORMATION = 0x1000;
        public const uint TH32CS_SNAPPROCESS = 0x00000002;
        public const int ERROR_CALL_NOT_IMPLEMENTED = 120;

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr OpenProcess(uint desiredAccess, bool inheritHandle, int processId);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CloseHandle(IntPtr handle);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool QueryFullProcessImageName(ProcessHandle process, int flags, StringBuilder exeName, ref int size);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool GetProcessTimes(ProcessHandle process, out long creationTime, out long exitTime, out long kernelTime, out long userTime);

        /// <summary>
        /// Gives a pseudo handle to this process, which is not to be closed.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern IntPtr GetCurrentProcess();

        /// <summary>
        /// K32GetProcessMemoryInfo is the kernel32 export of this call, so psapi.dll need not be
        /// loaded.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "K32GetProcessMemoryInfo", SetLastError = true)]
        public static extern bool GetProcessMemoryInfo(IntPtr process, ref ProcessMemoryCounters counters, int size);

        /// <summary>
        /// On failure this gives INVALID_HANDLE_VALUE (-1), not zero. The snapshot is closed with
        /// CloseHandle.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr CreateToolhelp32Snapshot(uint flags, int processId);

        /// <summary>
        /// dwSize must hold the struct size before the first call.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool Process32FirstW(IntPtr snapshot, ref PROCESSENTRY32W entry);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool Process32NextW(IntPtr snapshot, ref PROCESSENTRY32W entry);

        /// <summary>
        /// The layout must match PROCESSENTRY32W. The IntPtr field changes the struct's size with
        /// bitness.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct PROCESSENTRY32W
        {
            public int dwSize;
            public int cntUsage;
            public int th32ProcessID;
            public IntPtr th32DefaultHeapID;
            public int th32ModuleID;
            public int cntThreads;
            public int th32ParentProcessID;
            public int pcPriClassBase;
            public int dwFlags;

            /// <summary>
            /// 260 is MAX_PATH characters. The marshaller ends the name at its terminator.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szExeFile;
        }
    }
}
