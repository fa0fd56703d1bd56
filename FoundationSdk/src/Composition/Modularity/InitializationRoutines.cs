using System.Collections.Generic;
using System.Threading.Tasks;

using NLog;

using Foundation.Annotations;

namespace Foundation.Sdk.Composition.Modularity
{
    /// <summary>
    /// Represents an implementation of <see cref="IInitializationRoutines"/>.
    /// </summary>
    public sealed class InitializationRoutines : IInitializationRoutines
    {
        /// <summary>
        /// Logs all <see cref="InitializationRoutines"/> activities to this instance, per best practices.
        /// </summary>
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Contains all initialization routines that await the application.
        /// </summary>
        private readonly List<Task> routines;

        /// <summary>
        /// Contains interlocked state.
        /// </summary>
        private readonly object syncRoot;

        /// <summary>
        /// True once waiting has begun; no further routines may be registered.
        /// </summary>
        private bool isWaiting;

        /// <summary>
        /// Registration is allowed until WaitForInitializationAsync is first called.
        /// </summary>
        public InitializationRoutines()
        {
            routines = new List<Task>();
            syncRoot = new object();
        }

        /// <summary>
        /// Registers an asynchronous task that should complete before the application is considered launched.
        /// </summary>
        /// <param name="initializationTask">The task that will complete when initialization has finished.</param>
        public void RegisterInitializationRoutine(Task initializationTask)
        {
            // Tasks are already running when registered; this only tracks their completion.
            Check.NotNull(initializationTask, nameof(initializationTask));
            lock (syncRoot)
            {
                // Late registrations are refused because a wait already in progress would not
                // observe them.
                if (isWaiting)
                    throw new System.InvalidOperationException("Unexpected initialization routine registration timing.");
                routines.Add(initializationTask);
            }
        }

        /// <summary>.
        /// Waits for initialization to complete.
        /// </summary>
        public async Task WaitForInitializationAsync()
        {
            IEnumerable<Task> initializationRoutineTasks;
            lock (syncRoot)
            {
                isWaiting = true;
                // The list itself is captured, not a copy; this is only stable because isWaiting
                // blocks further Adds.
                initializationRoutineTasks = routines;
            }
            //
            // Await the tasks that the application is awaiting in order to start.  A key concept here is that the
            // IApplication will await these tasks, however, we don't want to pass along an exception resulting from
            // the application trying to start up when this optional, new concept, is employed.  However, when our
            // optional logic [module behavior mechanism, see propagating behaviors on a module] calls this method
            // the first time, we want to make sure that the exception is reported to the developer.
            //
            try
            {
                // Completes immediately when no routines were registered; repeated calls wait on
                // the same tasks again.
                await Task.WhenAll(initializationRoutineTasks).ConfigureAwait(false);
            }
            catch (System.Exception ex)
            {
                // Failures are logged and swallowed, so callers see successful completion even
                // when a routine faulted.
                Logger.Error(ex, "An exception was raised trying to complete initialization.");
            }
        }
    }
}
