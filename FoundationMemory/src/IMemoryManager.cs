using System;

namespace Foundation.Memory
{
    /// <summary>
    /// Tunes the process's memory handling around work that allocates much.
    /// </summary>
    public interface IMemoryManager
    {
        /// <summary>
        /// The operation lasts until the result is disposed.
        /// </summary>
        IDisposable StartIntensiveOperation(IntensiveOperationParams parameters);
    }
}
