using Foundation.Common.Threading;

namespace Foundation.Sdk.Composition.Modularity
{
    /// <summary>The task queue one application shares, for work that must not overlap across modules.</summary>
    public interface IGlobalTaskQueue : ITaskQueue
    {
    }
}
