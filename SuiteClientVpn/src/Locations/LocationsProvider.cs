using Foundation.Common.Reactive;
using Foundation.Annotations;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Foundation.Common;
using Foundation.Rpc.Client;
using Foundation.Vpn;
using Suite.Common.Vpn.Communication.Callbacks;
using Suite.Common.Vpn.Communication.Queries;

namespace Suite.Client.Vpn.Locations
{
	/// <summary>
	/// Implements the <see cref="ILocationsProvider"/> interface.
	/// </summary>
	internal sealed class LocationsProvider : NotifyPropertyChanged, ILocationsProvider, IDisposable
	{
		/// <summary>
		/// The item containing all registered handlers and actions.
		/// </summary>
		private readonly DisposableBag disposables = new();

		/// <summary>
		/// Follows the service's callbacks from construction on; Dispose stops following them.
		/// </summary>
		public LocationsProvider(IServiceManagement serviceManagement, ICallbackObservable callbackObservable)
		{
			Check.NotNull(serviceManagement, nameof(serviceManagement));
			Check.NotNull(callbackObservable, nameof(callbackObservable));

			this.serviceManagement = serviceManagement;

			disposables.Add(callbackObservable.GetObservable<VpnLocationCallback>().Subscribe(OnVpnLocation));
		}

		/// <summary>
		/// The service management.
		/// </summary>
		private readonly IServiceManagement serviceManagement;

		/// <summary>
		/// The selected location.
		/// </summary>
		private string? location;

		/// <summary>
		/// Gets or sets the active location.
		/// </summary>
		public string? Location
		{
			get => location;
			// Raises a notification only when the string differs from the stored one; null is a
			// valid value.
			set => SetProperty(ref location, value);
		}

		/// <summary>
		/// Handles VPN location information.
		/// </summary>
		/// <param name="e">The event data.</param>
		private void OnVpnLocation(VpnLocationCallback e)
		{
			// Location updates pushed by the service replace the current selection.
			Location = e.Location;
		}

		/// <summary>
		/// Gets the VPN locations.
		/// </summary>
		public async Task<IEnumerable<VpnLocation>> GetLocationsAsync()
		{
			try
			{
				// ConfigureAwait(false) means the result may be produced off the caller's
				// synchronization context.
				var response = await serviceManagement
					.RequestAsync(new LocationsQuery())
					.ConfigureAwait(false);

				return response.Locations;
				
			}
			catch (ServiceCommunicationException)
			{
				// A communication failure is reported as an empty sequence, so callers cannot tell
				// it apart from a service that lists no locations.
				return Array.Empty<VpnLocation>();
			}
		}
		
		/// <summary>
		/// Gets the recent VPN locations.
		/// </summary>
		public async Task<IEnumerable<VpnLocation>> GetRecentLocationsAsync()
		{
			try
			{
				var response = await serviceManagement
					.RequestAsync(new RecentLocationsQuery())
					.ConfigureAwait(false);

				return response.RecentLocations;
				
			}
			catch (ServiceCommunicationException)
			{
				// As with the full list, an unreachable service gives an empty result instead of
				// an exception.
				return new List<VpnLocation>();
			}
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
