/*
 * Keeps the set of registered command/query handler component names in step with component-change
 * callbacks and with the communication link. The constructor subscribes to the callbacks;
 * Initialize hooks Establish and Drop and refreshes at once if the link is already up. Each
 * callback replaces the whole set, a drop empties it, and both raise ComponentsChanged. Every read
 * and write of the set is enqueued on one task queue.
 */
namespace Foundation.Rpc.Client.Communication
{
	using System;
	using System.Collections.Generic;
	using System.Threading.Tasks;
	using Foundation.Annotations;
	using Foundation.Common.Reactive;
	using Foundation.Common.Threading;
	using Foundation.Composition;
	using Foundation.Logging;
	using Foundation.Rpc.Communication;

	internal sealed class CommandQueryHandlerComponentAvailability :
		ICommandQueryHandlerComponentAvailability, IInitializable, IAsyncDisposable, IDisposable
	{
		private readonly IServiceCommunication _serviceCommunication;
		private readonly ICommandQueryChannel _commandQueryChannel;
		private readonly IDisposable _registeredComponentsSubscription;
		private readonly ITaskQueue _taskQueue;
		private readonly ITaskQueueOwnershipToken _taskQueueToken;
		/// <summary>
		/// Read and written only inside delegates enqueued on _taskQueue.
		/// </summary>
		private readonly HashSet<string> _registeredComponents;
		private readonly IObservable<RegisteredCommandQueryComponentsChangedCallback> _registeredCommandQueryComponentsObservable;
		private EventHandler? _componentsChanged;

		public CommandQueryHandlerComponentAvailability(IServiceCommunication serviceCommunication,
			ICallbackObservable callbackObservable, ICommandQueryChannel commandQueryChannel)
		{
			Check.NotNull(serviceCommunication, nameof(serviceCommunication));
			Check.NotNull(callbackObservable, nameof(callbackObservable));
			Check.NotNull(commandQueryChannel, nameof(commandQueryChannel));

			_serviceCommunication = serviceCommunication;
			_commandQueryChannel = commandQueryChannel;
			_taskQueue = TaskQueueFactory.CreateWithLogging(nameof(CommandQueryHandlerComponentAvailability), out _taskQueueToken);

			_registeredComponents = new HashSet<string>();
			_registeredCommandQueryComponentsObservable = callbackObservable.GetObservable<RegisteredCommandQueryComponentsChangedCallback>();
			// Subscribing here rather than in Initialize means callbacks that arrive before
			// Initialize still update the set.
			_registeredComponentsSubscription =
				_registeredCommandQueryComponentsObservable.Subscribe(HandleRegisteredCommandQueryComponentsChanged);
		}

		public event EventHandler? ComponentsChanged
		{
			add => _componentsChanged += value;
			remove => _componentsChanged -= value;
		}

		public void Initialize()
		{
			_serviceCommunication.Establish += OnEstablish;
			_serviceCommunication.Drop += HandleCommunicationDrop;
			// Establish does not replay for a link that was already up when the handlers were
			// attached, so the refresh is made directly.
			if (_serviceCommunication.IsEstablished)
			{
				RefreshComponents();
			}
		}

		public async ValueTask DisposeAsync()
		{
			// Unhooking first stops events from enqueuing new work while the queue token is being
			// disposed.
			Unsubscribe();
			await _taskQueueToken.DisposeAsync().ConfigureAwait(false);
		}

		public void Dispose()
		{
			Unsubscribe();
			_taskQueueToken.Dispose();
		}

		public Task<bool> HasComponentAsync(string componentName)
		{
			Check.NotNull(componentName, nameof(componentName));

			// The lookup is enqueued like every update, so it touches the set only from within the
			// queue.
			return _taskQueue.WithOperationName("HasComponentAsync")
				.Enqueue(() => _registeredComponents.Contains(componentName));
		}

		private void Unsubscribe()
		{
			_serviceCommunication.Establish -= OnEstablish;
			_serviceCommunication.Drop -= HandleCommunicationDrop;
			_registeredComponentsSubscription.Dispose();
		}

		private void OnEstablish(object? sender, EventArgs e)
		{
			RefreshComponents();
		}

		private void RefreshComponents()
		{
			// Does not change the set itself; only HandleRegisteredCommandQueryComponentsChanged
			// does, when the observable delivers a callback.
			_taskQueue.WithOperationName("RefreshComponents")
				.Enqueue(ct => _registeredCommandQueryComponentsObservable.GetNextAsync(ct));
		}

		private void HandleCommunicationDrop(object? sender, DropEventArgs e)
		{
			_taskQueue.WithOperationName("HandleCommunicationDrop")
				.Enqueue(OnCommunicationDropped);
		}

		private void HandleRegisteredCommandQueryComponentsChanged(RegisteredCommandQueryComponentsChangedCallback callback)
		{
			_taskQueue.WithOperationName("HandleRegisteredCommandQueryComponentsChanged")
				.Enqueue(() =>
				{
					// Clear then UnionWith replaces the set wholesale and collapses duplicates:
					// {A,B} followed by a callback with [B,C,C] leaves {B,C}.
					_registeredComponents.Clear();
					_registeredComponents.UnionWith(callback.RegisteredComponents);
					_componentsChanged?.Invoke(this, EventArgs.Empty);
				});
		}

		private void OnCommunicationDropped()
		{
			// After a drop, HasComponentAsync returns false for every name until the next callback
			// is handled.
			_registeredComponents.Clear();
			_componentsChanged?.Invoke(this, EventArgs.Empty);
		}
    }
}
