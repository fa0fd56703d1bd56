using System;

namespace Foundation.Common.Threading
{
    /// <summary>A thread's restriction to some cores; disposing it, on that thread, lifts it.</summary>
    public interface IThreadAffinity : IDisposable
    {
    }
}
