using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Foundation.Common.Processor
{
    /// <summary>
    /// The machine's CPU sets as GetSystemCpuSetInformation reports them (Windows 10 and later):
    /// one per logical processor, with its core and efficiency class.
    /// </summary>
    internal static class CpuSets
    {
        /// <summary>
        /// Records whose type field equals this value describe a CPU set; records of any other type
        /// are skipped.
        /// </summary>
        private const int CpuSetInformation = 0;

        /// <summary>
        /// Queried at most once per process and shared by every caller. A Win32Exception thrown by
        /// Query is cached by Lazy and rethrown on each later access.
        /// </summary>
        private static readonly Lazy<IReadOnlyList<CpuSet>> s_cpuSets = new Lazy<IReadOnlyList<CpuSet>>(Query);

        /// <summary>Empty where the system does not report CPU sets.</summary>
        public static IReadOnlyList<CpuSet> All => s_cpuSets.Value;

        private static IReadOnlyList<CpuSet> Query()
        {
            try
            {
                // This call has no buffer, so it only reports the length needed; its return value
                // is ignored.
                GetSystemCpuSetInformation(IntPtr.Zero, 0, out var length, IntPtr.Zero, 0);
                // A length of zero means the system reports no CPU sets.
                if (length == 0)
                {
                    return Array.Empty<CpuSet>();
                }

                var buffer = Marshal.AllocHGlobal(length);
                try
                {
                    // The length is overwritten with the bytes actually written, and the walk
                    // below stays within it.
                    if (!GetSystemCpuSetInformation(buffer, length, out length, IntPtr.Zero, 0))
                    {
                        throw new Win32Exception(Marshal.GetLastWin32Error());
                    }

                    var cpuSets = new List<CpuSet>();
                    for (var offset = 0; offset < length;)
                    {
                        // Each record begins with its own size. Stepping by that size, not by a
                        // fixed struct size, lets records of other types or lengths be skipped.
                        var size = Marshal.ReadInt32(buffer, offset);
                        // A size of zero or less would never move the offset forward, so the walk
                        // stops there.
                        if (size <= 0)
                        {
                            break;
                        }

                        if (Marshal.ReadInt32(buffer, offset + 4) == CpuSetInformation)
                        {
                            cpuSets.Add(new CpuSet(
                                id: Marshal.ReadInt32(buffer, offset + 8),
                                logicalProcessorIndex: Marshal.ReadByte(buffer, offset + 14),
                                coreIndex: Marshal.ReadByte(buffer, offset + 15),
                                efficiencyClass: Marshal.ReadByte(buffer, offset + 18)));
                        }

                        offset += size;
                    }

                    return cpuSets;
                }
                finally
                {
                    // Freed whether reading succeeds or throws.
                    Marshal.FreeHGlobal(buffer);
                }
            }
            catch (Exception exception) when (exception is DllNotFoundException || exception is EntryPointNotFoundException)
            {
                // Where kernel32 lacks the function, the result is the same as when no sets are
                // reported. A Win32Exception is not caught here and reaches the caller.
                return Array.Empty<CpuSet>();
            }
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetSystemCpuSetInformation(IntPtr information, int bufferLength, out int returnedLength, IntPtr process, int flags);

        internal readonly struct CpuSet
        {
            public CpuSet(int id, byte logicalProcessorIndex, byte coreIndex, byte efficiencyClass)
            {
                Id = id;
                LogicalProcessorIndex = logicalProcessorIndex;
                CoreIndex = coreIndex;
                EfficiencyClass = efficiencyClass;
            }

            public int Id { get; }

            /// <summary>The processor's index within its group (SYSTEM_CPU_SET_INFORMATION.LogicalProcessorIndex).</summary>
            public byte LogicalProcessorIndex { get; }

            public byte CoreIndex { get; }

            public byte EfficiencyClass { get; }
        }
    }
}
