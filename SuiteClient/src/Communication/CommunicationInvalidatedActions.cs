/*
 * Runs registered async callbacks for named components each time a component becomes reachable.
 * Registrations are stored per component name, and every run goes through one logging task queue.
 * A set of names marks components whose callbacks have already run while they stayed available.
 * Availability checks either add a name to that set or remove it, and only a name that was newly
 * added causes the combined callbacks to run again. Initialize must be called to subscribe to
 * component changes, and disposal unsubscribes.
 */
#region Using

using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Threading;
using Foundation.Composition;
using Foundation.Diagnostics;
using Foundation.Rpc.Client;
using Foundation.Rpc.Client.Communication;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

#endregion

namespace Suite.Client.Communication
{
    internal sealed class CommunicationInvalidatedActions : ICommunicationInvalidatedActions
    {
        private readonly ICommandQueryHandlerComponentAvailability _componentAvailability;
        /// <summary>
        /// Maps each component name to its callbacks. A list stays in the map after all its
        /// callbacks are unregistered, and running an empty list completes at once.
        /// </summary>
        private readonly Dictionary<string, List<Func<Task>>> _invalidateAsyncActions;
        /// <summary>
        /// Holds the names whose callbacks already ran since the component was last seen as
        /// unavailable.
        /// </summary>
        private readonly HashSet<string> _hasSuccessfulInvalidations;
        /// <summary>
        /// Guards both collections, including the lists that are read later from queued work.
        /// </summary>
        private readonly object _lock;

        private readonly ITaskQueue _taskQueue;
        private readonly ITaskQueueOwnershipToken _ownershipToken;

        public CommunicationInvalidatedActions([NotNull] ICommandQueryHandlerComponentAvailability componentAvailability)
        {
            Check.NotNull(componentAvailability, nameof(componentAvailability));
            _componentAvailability = componentAvailability;
            _invalidateAsyncActions = new Dictionary<string, List<Func<Task>>>();
            _hasSuccessfulInvalidations = new HashSet<string>();
            _lock = new object();
            _taskQueue = TaskQueueFactory.CreateWithLogging("SK.CIA.Invalidate", out _ownershipToken);
        }

        public IDisposable RegisterAction(string componentName, Func<Task> invalidateAsyncFunc)
        {
            Check.NotNull(componentName, nameof(componentName));
            Check.NotNull(invalidateAsyncFunc, nameof(invalidateAsyncFunc));

            IDisposable unregisterAction;
            lock (_lock)
            {
                if (!_invalidateAsyncActions.TryGetValue(componentName, out var list))
                {
                    list = new List<Func<Task>>();
                    _invalidateAsyncActions.Add(componentName, list);
                }
                list.Add(invalidateAsyncFunc);
                // The returned handle removes one occurrence of the callback, so registering the
                // same delegate twice needs two disposals.
                unregisterAction = Disposable.Create(() =>
                {
                    lock (_lock)
                    {
                        list.Remove(invalidateAsyncFunc);
                    }
                });
            }
            // The new callback is checked and run at once with the first-time flag, even if the
            // component is already marked, so a late registration still runs once.
            _taskQueue.WithOperationName("SK.CIA.RegisterAction").Enqueue(() => this.EnqueueInvalidateAction(componentName, invalidateAsyncFunc, true));
            return unregisterAction;
        }

        /// <summary>
        /// Until this subscription exists, only the run started by each registration happens.
        /// </summary>
        public void Initialize()
        {
            _componentAvailability.ComponentsChanged += this.HandleComponentsChanged;
        }

        public async ValueTask DisposeAsync()
        {
            this.CleanUp();
            await _ownershipToken.DisposeAsync().ConfigureAwait(false);
        }

        public void Dispose()
        {
            this.CleanUp();
            _ownershipToken.Dispose();
        }

        private void CleanUp()
        {
            _componentAvailability.ComponentsChanged -= this.HandleComponentsChanged;
        }

        private async Task EnqueueInvalidateAction(string componentName, Func<Task> invalidateAsyncFunc, bool isFirstTime)
        {
            var isComponentAvailable = await _componentAvailability.HasComponentAsync(componentName).ConfigureAwait(false);
            if (isComponentAvailable)
            {
                lock (_lock)
                {
                    // Example: "A" is available and not yet marked, so Add succeeds and the
                    // callbacks run. On the next change event Add fails and the flag is false, so
                    // they are skipped.
                    if (!_hasSuccessfulInvalidations.Add(componentName) && !isFirstTime) return;
                }
                // The name is marked before the callback runs, so an exception here does not
                // unmark it.
                try
                {
                    await invalidateAsyncFunc().ConfigureAwait(false);
                }
                catch (ServiceUnavailableException)
                {
                    // The component reported itself unavailable again. We just ignore this.
                }
            }
            else
            {
                lock (_lock)
                {
                    // Clearing the mark lets the next change that finds the component available
                    // run its callbacks again.
                    _hasSuccessfulInvalidations.Remove(componentName);
                }
            }
        }

        private void HandleComponentsChanged(object sender, EventArgs e)
        {
            Func<Task>[] tasks;
            lock (_lock)
            {
                // Builds one deferred starter per component, so no availability check or callback
                // runs while the lock is held.
                tasks = _invalidateAsyncActions.Select<KeyValuePair<string, List<Func<Task>>>, Func<Task>>(pair => () =>
                {
                    return this.EnqueueInvalidateAction(pair.Key, () =>
                    {
                        Func<Task>[] funcs;
                        lock (_lock)
                        {
                            // Copies the list when the queued work runs, so callbacks added or
                            // removed after the event are taken into account.
                            funcs = pair.Value.ToArray();
                        }
                        return Task.WhenAll(funcs.Select(func => func()));
                    }, false);
                }).ToArray();
            }
            // The per-component work is only started by the queued operation, outside the lock.
            _taskQueue.WithOperationName("SK.CIA.ComponentsChanged").Enqueue(() => Task.WhenAll(tasks.Select(start => start())));
        }
    }
}
