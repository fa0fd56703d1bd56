using System;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Threading;
using Foundation.Composition.Lifetimes;

namespace Foundation.Sdk.Presentation.Wpf
{
    /// <summary>
    /// Unloads the application's module once the application has exited, through the shared task
    /// queue.
    /// </summary>
    public sealed class ApplicationLifetimeStrategy : ILifetimeStrategy<IApplication>
    {
        private readonly ITaskQueue _globalTaskQueue;

        public ApplicationLifetimeStrategy(ITaskQueue globalTaskQueue)
        {
            Check.NotNull(globalTaskQueue, nameof(globalTaskQueue));

            _globalTaskQueue = globalTaskQueue;
        }

        public void RegisterUnloadAction(IApplication service, Func<Task> unloadActionFunc)
        {
            Check.NotNull(service, nameof(service));
            Check.NotNull(unloadActionFunc, nameof(unloadActionFunc));

            EventHandler<ValueEventArgs<int>> exitedHandler = null;
            exitedHandler = async (sender, args) =>
            {
                // Unsubscribing first makes the unload run at most once.
                service.Exited -= exitedHandler;
                await _globalTaskQueue.Enqueue(unloadActionFunc).ConfigureAwait(false);
            };
            service.Exited += exitedHandler;
        }
    }
}
