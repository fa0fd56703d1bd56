using Foundation.Rpc.Client;
using Foundation.Common.Reactive;
using Foundation.Annotations;
using System;
using System.Diagnostics.CodeAnalysis;
using Foundation.Common;
using Foundation.Networking.Web;
using Foundation.Rpc;
using Suite.Client.Communication;
using Suite.Client.Localization;
using Suite.Common.Vpn;
using Suite.Common.Vpn.Communication.Callbacks;
using Suite.Common.Vpn.Communication.Queries;

namespace Suite.Client.Vpn.UserIP
{
	/// <summary>
	/// Implements <see cref="IUserIPInformationService"/> interface.
	/// </summary>
	[SuppressMessage("ReSharper", "InconsistentNaming")]
	internal sealed class UserIPInformationService : IUserIPInformationService, IDisposable
	{
		/// <summary>
		/// The thread synchronization object.
		/// </summary>
		private readonly object syncRoot = new();
        
		/// <summary>
		/// The item containing all registered handlers and actions.
		/// </summary>
		private readonly DisposableBag disposables = new();

		/// <summary>
		/// Follows the service's callbacks from construction on; Dispose stops following them.
		/// </summary>
		public UserIPInformationService(ICallbackObservable callbackObservable)
		{
			Check.NotNull(callbackObservable, nameof(callbackObservable));

			disposables.Add(callbackObservable.GetObservable<IPInformationCallback>().Subscribe(OnIPInformation));
		}

		/// <summary>
		/// The user IP information.
		/// </summary>
		private IPInformation userIPInformation = new();
        
		/// <summary>
		/// The handler fired when user IP information changes.
		/// </summary>
		private ValueEventHandler<IIPInformation>? userIPInformationChanged;

		/// <summary>
		/// Gets or sets the user IP information.
		/// </summary>
		public IIPInformation UserIPInformation
		{
			get
			{
				lock (syncRoot)
				{
					return userIPInformation;
				}
			}
			private set
			{
				var changed = false;

				lock (syncRoot)
				{
					// A value that is not the concrete record type is merged into a copy of the
					// stored record, so only the listed fields change and the other fields on the
					// stored instance are kept.
					if (value is not IPInformation info)
						info = userIPInformation with
						{
							Address = value.Address,
							IsConnected = value.IsConnected,
							InternetServiceProvider = value.InternetServiceProvider,
							CountryCode = value.CountryCode,
							CountryName = value.CountryName,
							City = value.City,
						};

					// Record equality compares by value, so a callback with identical data raises
					// no event.
					changed = info != userIPInformation;
					userIPInformation = info;
				}

				// The event is raised outside the lock so handlers cannot deadlock against readers
				// of this property; it carries the incoming value, not the merged record.
				if (changed)
					userIPInformationChanged?.Invoke(this, new ValueEventArgs<IIPInformation>(value));
			}
		}

		/// <summary>
		/// Occurs when user IP information changes.
		/// </summary>
		public event ValueEventHandler<IIPInformation> UserIPInformationChanged
		{
			add
			{
				// Lock-free subscription: retry until no other thread has swapped the delegate
				// between the read and the exchange, so a concurrent add or remove is never lost.
				while (true)
				{
					var old = userIPInformationChanged;
					var @new = (ValueEventHandler<IIPInformation>?) Delegate.Combine(old, value);
					if (old == System.Threading.Interlocked.CompareExchange(ref userIPInformationChanged, @new, old))
						break;
				}
			}
			remove
			{
				// Same retry loop as add; removing a handler that was never added leaves the
				// delegate unchanged and the exchange still succeeds.
				while (true)
				{
					var old = userIPInformationChanged;
					var @new = (ValueEventHandler<IIPInformation>?) Delegate.Remove(old, value);
					if (old == System.Threading.Interlocked.CompareExchange(ref userIPInformationChanged, @new, old))
						break;
				}
			}
		}

		/// <summary>
		/// Handles information about user IP address.
		/// </summary>
		/// <param name="e">The event data.</param>
		private void OnIPInformation(IPInformationCallback e)
		{
			// The assignment routes through the setter, which merges, compares and notifies.
			UserIPInformation = e.IPInformation;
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
