/*
 * Feeds command lines to the ICommandLineHandler plugins through one task queue that each service
 * instance creates for itself. Initialize subscribes to second-instance starts and to plugin
 * catalog changes, then enqueues the startup command line for the handlers present at that moment.
 * Plugins added later receive the same startup command line, and each second-instance start sends
 * its own command line to the current plugins. Disposal unsubscribes both events before releasing
 * queue ownership.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Threading;
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Foundation.Sdk;
using Foundation.Sdk.SingleInstance;

namespace Suite.Client.StartupCommands
{
    /// <summary>
    /// Service delegating the command line handling to
    /// all plugins implementing the <see cref="ICommandLineHandler"/> interface.
    /// </summary>
    internal sealed class CommandLineHandlerService : IContainerScopeService, IAsyncDisposable, IDisposable
    {
        private readonly RawCommandLine _commandLine;
        private readonly INotifySecondInstance _notifySecondInstance;
        private readonly IPluginCatalog<ICommandLineHandler> _commandLineHandlers;
        private readonly ITaskQueue _taskQueue;
        /// <summary>
        /// Owns the lifetime of _taskQueue; both dispose paths release it.
        /// </summary>
        private readonly ITaskQueueOwnershipToken _taskQueueOwnership;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandLineHandlerService" /> class.
        /// </summary>
        /// <param name="commandLine">The initial command line.</param>
        /// <param name="notifySecondInstance">The service notifying about a second process instance start.</param>
        /// <param name="commandLineHandlers">The collection of command line handlers.</param>
        public CommandLineHandlerService(RawCommandLine commandLine,
                                         INotifySecondInstance notifySecondInstance,
                                         IPluginCatalog<ICommandLineHandler> commandLineHandlers)
        {
            Check.NotNull(commandLine, nameof(commandLine));
            Check.NotNull(notifySecondInstance, nameof(notifySecondInstance));
            Check.NotNull(commandLineHandlers, nameof(commandLineHandlers));

            _commandLine = commandLine;
            _notifySecondInstance = notifySecondInstance;
            _commandLineHandlers = commandLineHandlers;
            // Nothing is queued here; the first job is enqueued in Initialize.
            _taskQueue = TaskQueueFactory.CreateWithLogging("StartupCommandsParallelSingleThread", out _taskQueueOwnership);
        }

        /// <inheritdoc />
        public void Initialize()
        {
            _notifySecondInstance.SecondInstanceStart += HandleSecondInstanceStart;
            ((INotifyCollectionChanged)_commandLineHandlers.Plugins).CollectionChanged += HandleCommandLineHandlersCollectionChanged;

            // Copied into a list, so the startup job keeps only the handlers present now; later
            // additions arrive through HandleCommandLineHandlersCollectionChanged.
            var startupHandlers = _commandLineHandlers.Plugins.ToList();
            _taskQueue.WithOperationName("ExecuteStartupCommands").Enqueue(() => Handle(CommandLineSource.StartupCommand, _commandLine, startupHandlers));
        }

        /// <inheritdoc />
        public async ValueTask DisposeAsync()
        {
            Unsubscribe();
            await _taskQueueOwnership.DisposeAsync().ConfigureAwait(false);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            Unsubscribe();
            ((IDisposable)_taskQueueOwnership).Dispose();
        }

        /// <summary>
        /// Shared by Dispose and DisposeAsync so that no event queues more work once disposal
        /// begins.
        /// </summary>
        private void Unsubscribe()
        {
            _notifySecondInstance.SecondInstanceStart -= HandleSecondInstanceStart;
            ((INotifyCollectionChanged)_commandLineHandlers.Plugins).CollectionChanged -= HandleCommandLineHandlersCollectionChanged;
        }

        private void HandleCommandLineHandlersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions carry NewItems; a removal or reset leaves it null, so removed
            // handlers trigger no work.
            if (e.NewItems is not null)
            {
                _taskQueue.WithOperationName("ExecuteStartupCommands").Enqueue(() => Handle(CommandLineSource.StartupCommand, _commandLine, e.NewItems.OfType<ICommandLineHandler>()));
            }
        }

        private void HandleSecondInstanceStart(object sender, ValueEventArgs<RawCommandLine> e)
        {
            // Passes the live Plugins collection, so the handlers are chosen when the job runs,
            // not when the event fires.
            _taskQueue.WithOperationName("ExecuteStartupCommandsForSecondInstance").Enqueue(() => Handle(CommandLineSource.SecondInstance, e.Value, _commandLineHandlers.Plugins));
        }

        /// <summary>
        /// Starts every handler's Handle one after another and completes once all returned tasks
        /// finish; an empty sequence completes at once.
        /// </summary>
        private static async Task Handle(CommandLineSource source, RawCommandLine commandLine, IEnumerable<ICommandLineHandler> handlers)
        {
            await Task.WhenAll(handlers.Select(handler => handler.Handle(source, commandLine))).ConfigureAwait(false);
        }
    }
}
