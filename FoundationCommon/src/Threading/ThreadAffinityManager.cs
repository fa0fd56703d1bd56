using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using Foundation.Common.Processor;

namespace Foundation.Common.Threading
{
    /// <summary>
    /// Restricts threads to CPU sets of one efficiency class through SetThreadSelectedCpuSets.
    /// </summary>
    public sealed class ThreadAffinityManager : IThreadAffinityManager
    {
        public IThreadAffinity SetCurrentThreadAffinity(EfficiencyClass efficiencyClass)
        {
            var cpuSets = CpuSets.All;
            // Without hybrid cores nothing is restricted: the result is disabled with mask zero,
            // and disposing it does nothing.
            if (!ProcessorInfo.IsHybrid)
            {
                return new ThreadAffinity(false, 0);
            }

            // Performance takes the highest efficiency class present, any other value the lowest.
            var target = efficiencyClass == EfficiencyClass.Performance
                ? cpuSets.Max(cpuSet => cpuSet.EfficiencyClass)
                : cpuSets.Min(cpuSet => cpuSet.EfficiencyClass);
            var chosen = cpuSets.Where(cpuSet => cpuSet.EfficiencyClass == target).ToArray();
            var ids = chosen.Select(cpuSet => cpuSet.Id).ToArray();
            // Applies to the calling thread only.
            if (!SetThreadSelectedCpuSets(GetCurrentThread(), ids, ids.Length))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            // One bit per logical processor; indices 0 and 2 give 0b101 = 5.
            var mask = chosen.Aggregate(0UL, (bits, cpuSet) => bits | (1UL << cpuSet.LogicalProcessorIndex));
            return new ThreadAffinity(true, mask);
        }

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetCurrentThread();

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetThreadSelectedCpuSets(IntPtr thread, int[]? cpuSetIds, int cpuSetIdCount);

        /// <summary>
        /// Dispose must be called on the thread that was restricted, since it resets the calling
        /// thread.
        /// </summary>
        private sealed class ThreadAffinity : IThreadAffinity
        {
            private bool _restricted;

            public ThreadAffinity(bool restricted, ulong affinityMask)
            {
                _restricted = restricted;
                IsEnabled = restricted;
                AffinityMask = affinityMask;
                ManagedThreadId = Environment.CurrentManagedThreadId;
                NativeThreadId = AppDomain.GetCurrentThreadId();
            }

            public bool IsEnabled { get; }

            public ulong AffinityMask { get; }

            public int ManagedThreadId { get; }

            public int NativeThreadId { get; }

            public void Dispose()
            {
                if (_restricted)
                {
                    _restricted = false;
                    // No CPU sets clears the selection; the flag makes a second Dispose do
                    // nothing.
                    SetThreadSelectedCpuSets(GetCurrentThread(), null, 0);
                }
            }
        }
    }
}
