using System;

namespace Foundation.Memory
{
    /// <summary>
    /// What the memory manager does around an intensive operation.
    /// </summary>
    [Flags]
    public enum IntensiveOperationParams
    {
        None = 0,

        /// <summary>
        /// Keeps full blocking collections away while the operation runs.
        /// </summary>
        LowLatency = 1,

        /// <summary>
        /// Collects and compacts the heap, and gives memory back, when the last operation ends.
        /// </summary>
        CompactOnEnd = 2,

        Default = CompactOnEnd,

        All = LowLatency | CompactOnEnd,
    }
}
