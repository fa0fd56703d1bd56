using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Foundation.Annotations;

namespace Foundation.Sdk.Composition.Modularity
{
    /// <summary>
    /// Represents an implementation of <see cref="IChannelInvalidationRoutines"/>.
    /// </summary>
    public sealed class ChannelInvalidationRoutines : IChannelInvalidationRoutines
    {
        /// <summary>
        /// Contains all invalidation routines.
        /// </summary>
        private readonly List<Func<Task>> routines;

        /// <summary>
        /// Contains interlocked state.
        /// </summary>
        private readonly object syncRoot;

        /// <summary>
        /// True once invalidation has begun; no further routines may be registered.
        /// </summary>
        private bool isInvalidating;

        /// <summary>
        /// Registration is allowed until InvalidateAsync is first called.
        /// </summary>
        public ChannelInvalidationRoutines()
        {
            routines = new List<Func<Task>>();
            syncRoot = new object();
        }

        /// <summary>
        /// Registers an asynchronous invalidation routine that should complete before a channel is invalidated.
        /// </summary>
        /// <param name="initializationTask">The function returning the task of the invalidation routine.</param>
        public void RegisterInvalidationRoutine(Func<Task> initializationTask)
        {
            // Rejected before the lock so a null routine never enters the list.
            Check.NotNull(initializationTask, nameof(initializationTask));
            lock (syncRoot)
            {
                // Registration after invalidation starts is refused, since the routine would never
                // be run.
                if (isInvalidating)
                    throw new InvalidOperationException("Unexpected invalidation routine registration timing.");
                routines.Add(initializationTask);
            }
        }

        /// <summary>
        /// Invalidates the channel (i.e. all asynchronous registered routine have completed).
        /// </summary>
        public async Task InvalidateAsync()
        {
            // Routines are invoked, not just collected; each call starts its task.
            IEnumerable<Task> initializationRoutineTasks;
            lock (syncRoot)
            {
                isInvalidating = true;
                // Select is lazy, so the routines are actually invoked only when WhenAll
                // enumerates this outside the lock; a second InvalidateAsync call invokes every
                // routine again.
                initializationRoutineTasks = routines.Select(x => x());
            }
            // Completes immediately when nothing was registered; any routine fault propagates to
            // the caller.
            await Task.WhenAll(initializationRoutineTasks).ConfigureAwait(false);
        }
    }
}
