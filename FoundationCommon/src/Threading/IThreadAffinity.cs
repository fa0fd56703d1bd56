using System;

namespace Foundation.Common.Threading
{
    /// <summary>A thread's restriction to some cores; disposing it, on that thread, lifts it.</summary>
    public interface IThreadAffinity : IDisposable
    {
        /// <summary>Gets whether the thread is restricted; false where the processor offers no choice.</summary>
        bool IsEnabled { get; }

        /// <summary>Gets the logical processors the thread is kept on, one bit each; 0 when not restricted.</summary>
        ulong AffinityMask { get; }

        /// <summary>Gets the managed id of the thread.</summary>
        int ManagedThreadId { get; }

        /// <summary>Gets the operating system's id of the thread.</summary>
        int NativeThreadId { get; }
    }
}
