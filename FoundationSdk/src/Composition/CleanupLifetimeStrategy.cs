/*
 * Defers a component's unload action until the component raises CleanedUp, then runs it once,
 * either through a shared task queue when one was given or directly otherwise. Each handler
 * removes itself before running.
 */
using System;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Composition.Lifetimes;
using Foundation.Common.Threading;

namespace Foundation.Sdk.Composition
{
	public sealed class CleanupLifetimeStrategy<T> : ILifetimeStrategy<T>
		where T : class, ICleanableComponent
	{
		private readonly ITaskQueue _globalTaskQueue;

		/// <summary>
		/// With this constructor the queue stays null, so unload actions run directly on CleanedUp.
		/// </summary>
		public CleanupLifetimeStrategy()
		{
		}

		public CleanupLifetimeStrategy(ITaskQueue globalTaskQueue)
		{
			Check.NotNull(globalTaskQueue, nameof(globalTaskQueue));
			_globalTaskQueue = globalTaskQueue;
		}

		public void RegisterUnloadAction(T service, Func<Task> unloadActionFunc)
		{
			Check.NotNull(service, nameof(service));
			Check.NotNull(unloadActionFunc, nameof(unloadActionFunc));
			if (_globalTaskQueue != null)
			{
				// Assigned null first so the lambda can refer to itself when unsubscribing.
				EventHandler queuedHandler = null;
				queuedHandler = async (sender, args) =>
				{
					// Unsubscribing first means a second CleanedUp event does not run the action
					// again.
					service.CleanedUp -= queuedHandler;
					try
					{
						await _globalTaskQueue.Enqueue(unloadActionFunc).ConfigureAwait(false);
					}
					catch (ObjectDisposedException)
					{
						// The _globalTaskQueue has been disposed, so invoke the unloadActionFunc regardless
						await unloadActionFunc().ConfigureAwait(false);
					}
				};
				service.CleanedUp += queuedHandler;
			}
			else
			{
				EventHandler directHandler = null;
				directHandler = async (sender, args) =>
				{
					service.CleanedUp -= directHandler;
					await unloadActionFunc().ConfigureAwait(false);
				};
				service.CleanedUp += directHandler;
			}
		}
	}
}
