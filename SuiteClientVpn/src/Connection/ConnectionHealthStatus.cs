using Foundation.Rpc.Client;
using Foundation.Common.Reactive;
using Foundation.Annotations;
using System;
using System.Diagnostics.CodeAnalysis;
using Foundation.Common;
using Foundation.Rpc;
using Foundation.Vpn.Diagnostics;
using Suite.Common.Vpn.Communication.Callbacks;

namespace Suite.Client.Vpn.Connection
{
	/// <summary>
	/// Implements the <see cref="IConnectionHealthStatus"/> interface.
	/// </summary>
	internal sealed class ConnectionHealthStatus : IConnectionHealthStatus, IDisposable
	{
		/// <summary>
		/// The item containing all registered handlers and actions.
		/// </summary>
		private readonly DisposableBag disposables = new();

		/// <summary>
		/// Follows the service's callbacks from construction on; Dispose stops following them.
		/// </summary>
		public ConnectionHealthStatus(ICallbackObservable callbackObservable)
		{
			Check.NotNull(callbackObservable, nameof(callbackObservable));

			disposables.Add(callbackObservable.GetObservable<ConnectionTrafficStateCallback>().Subscribe(OnConnectionTrafficState));
		}

		/// <summary>
		/// The status of connection health.
		/// </summary>
		private ConnectionTrafficState connectionTrafficState;

		/// <summary>
		/// The handler fired when the status of connection health changes.
		/// </summary>
		private EventHandler<ValueEventArgs<ConnectionTrafficState>>? connectionTrafficStateChanged;

		/// <summary>
		/// Gets the status of connection health.
		/// </summary>
		public ConnectionTrafficState ConnectionTrafficState
		{
			get => connectionTrafficState;
			private set
			{
				// Repeated equal states are filtered, so handlers see only real transitions.
				if (connectionTrafficState != value)
				{
					// The field is written and the event raised without a lock, so handlers run on
					// the thread that delivered the callback.
					connectionTrafficState = value;
					connectionTrafficStateChanged?.Invoke(this, new ValueEventArgs<ConnectionTrafficState>(value));
				}
			}
		}

		/// <summary>
		/// Occurs when the status of connection traffic state changes.
		/// </summary>
		public event EventHandler<ValueEventArgs<ConnectionTrafficState>> ConnectionTrafficStateChanged
		{
			add
			{
				// Lock-free subscription: retry until the exchange sees the same delegate that was
				// read, so concurrent subscriptions are never lost.
				while (true)
				{
					var old = connectionTrafficStateChanged;
					var @new = (EventHandler<ValueEventArgs<ConnectionTrafficState>>?) Delegate.Combine(old, value);
					if (old == System.Threading.Interlocked.CompareExchange(ref connectionTrafficStateChanged, @new, old))
						break;
				}
			}
			remove
			{
				// Same retry pattern for removal; removing an unknown handler leaves the delegate
				// as it was.
				while (true)
				{
					var old = connectionTrafficStateChanged;
					var @new = (EventHandler<ValueEventArgs<ConnectionTrafficState>>?) Delegate.Remove(old, value);
					if (old == System.Threading.Interlocked.CompareExchange(ref connectionTrafficStateChanged, @new, old))
						break;
				}
			}
		}

		/// <summary>
		/// Handles connection health status information.
		/// </summary>
		/// <param name="e">The event data.</param>
		private void OnConnectionTrafficState(ConnectionTrafficStateCallback e)
		{
			ConnectionTrafficState = e.ConnectionTrafficState;
		}

		/// <summary>
		/// Releases all resources owned by this instance.
		/// </summary>
		public void Dispose()
		{
			disposables.Dispose();
		}
	}
}
