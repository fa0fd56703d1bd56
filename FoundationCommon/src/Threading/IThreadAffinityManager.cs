using Foundation.Common.Processor;

namespace Foundation.Common.Threading
{
    public interface IThreadAffinityManager
    {
        /// <summary>
        /// Keeps the current thread on the cores of the given efficiency class until the returned
        /// affinity is disposed. On a processor without such a choice the thread is left as is.
        /// </summary>
        IThreadAffinity SetCurrentThreadAffinity(EfficiencyClass efficiencyClass);
    }
}
