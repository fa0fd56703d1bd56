using System;
using Foundation.Rpc.Client;
using Foundation.Common.Reactive;
using Foundation.Annotations;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Foundation.Common;
using Foundation.Rpc;
using Foundation.Vpn.BandwidthLimit;
using Suite.Common.Vpn.Communication.Callbacks;

namespace Suite.Client.Vpn.Statistics
{
	/// <summary>
	/// Implements the <see cref="IVpnTrafficInfoProvider"/> interface.
	/// </summary>
	internal sealed class VpnTrafficInfoProvider : NotifyPropertyChanged, IVpnTrafficInfoProvider, IDisposable
	{
		/// <summary>
		/// The item containing all registered handlers and actions.
		/// </summary>
		private readonly DisposableBag disposables = new();

		/// <summary>
		/// Follows the service's callbacks from construction on; Dispose stops following them.
		/// </summary>
		public VpnTrafficInfoProvider(ICallbackObservable callbackObservable)
		{
			Check.NotNull(callbackObservable, nameof(callbackObservable));

			disposables.Add(callbackObservable.GetObservable<VpnTrafficCallback>().Subscribe(OnVpnTraffic));
		}

		/// <summary>
		/// The collection of traffic info.
		/// </summary>
		private IEnumerable<UserTrafficStatistics>? traffic;

		/// <summary>
		/// Gets the VPN traffic information.
		/// </summary>
		public IEnumerable<UserTrafficStatistics>? Traffic
		{
			get => traffic;
			// Replacing the reference is what notifies listeners; changes inside the same
			// collection instance raise nothing.
			set => SetProperty(ref traffic, value);
		}

		/// <summary>
		/// Handles VPN traffic information.
		/// </summary>
		/// <param name="e">The event data.</param>
		private void OnVpnTraffic(VpnTrafficCallback e)
		{
			// The service's sequence is stored as given and may be null.
			Traffic = e.Traffic;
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
