/*
 * Collects asynchronous initialization delegates and runs them together. Registration is allowed
 * only until InitializeAsync starts; after that, RegisterInitializationRoutine throws
 * InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Sdk.Composition.Properties;

namespace Foundation.Sdk.Composition.Modularity
{
    public sealed class PluginInitializationRoutines : IPluginInitializationRoutines
    {
        private readonly List<Func<Task>> _initializationRoutines;
        private readonly object _syncRoot;

        private bool _isInitializing;

        public PluginInitializationRoutines()
        {
            _initializationRoutines = new List<Func<Task>>();
            _syncRoot = new object();
        }

        public void RegisterInitializationRoutine(Func<Task> initializationTask)
        {
            Check.NotNull(initializationTask, nameof(initializationTask));

            lock (_syncRoot)
            {
                if (_isInitializing)
                {
                    throw new InvalidOperationException(Strings.CannotRegisterInitializationRoutine);
                }

                _initializationRoutines.Add(initializationTask);
            }
        }

        public async Task InitializeAsync()
        {
            lock (_syncRoot)
            {
                // The flag is set under the same lock that guards Add and is never cleared, so no
                // registration can change the list while it is enumerated below.
                _isInitializing = true;
            }

            // Each delegate is invoked in registration order and the resulting tasks run
            // concurrently. With no routines this completes at once, and if any task faults,
            // awaiting WhenAll rethrows an exception from a faulted task.
            await Task.WhenAll(_initializationRoutines.Select(x => x())).ConfigureAwait(false);
        }
    }
}
