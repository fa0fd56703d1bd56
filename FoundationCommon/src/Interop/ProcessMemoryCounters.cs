using System;
using System.Runtime.InteropServices;

namespace Foundation.Common.Interop
{
    /// <summary>
    /// Memory use of a process (PROCESS_MEMORY_COUNTERS_EX), in bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ProcessMemoryCounters
    {
        /// <summary>
        /// Field order and types must match PROCESS_MEMORY_COUNTERS_EX. UIntPtr follows the width
        /// of SIZE_T.
        /// </summary>
        private int _cb;
        private int _pageFaultCount;
        private UIntPtr _peakWorkingSetSize;
        private UIntPtr _workingSetSize;
        private UIntPtr _quotaPeakPagedPoolUsage;
        private UIntPtr _quotaPagedPoolUsage;
        private UIntPtr _quotaPeakNonPagedPoolUsage;
        private UIntPtr _quotaNonPagedPoolUsage;
        private UIntPtr _pagefileUsage;
        private UIntPtr _peakPagefileUsage;
        private UIntPtr _privateUsage;

        /// <summary>
        /// Varies with the process's bitness: 8 + 9 × 4 = 44 bytes in a 32-bit process, 8 + 9 × 8 =
        /// 80 in a 64-bit one.
        /// </summary>
        internal static int Size => Marshal.SizeOf(typeof(ProcessMemoryCounters));

        internal void Prepare() => _cb = Size;

        /// <summary>
        /// All values are widened to long so callers see one type on both bitnesses.
        /// </summary>
        public long PageFaultCount => _pageFaultCount;

        public long PeakWorkingSetSize => (long)_peakWorkingSetSize.ToUInt64();

        public long WorkingSetSize => (long)_workingSetSize.ToUInt64();

        public long PagefileUsage => (long)_pagefileUsage.ToUInt64();

        public long PeakPagefileUsage => (long)_peakPagefileUsage.ToUInt64();

        public long PrivateUsage => (long)_privateUsage.ToUInt64();
    }
}
