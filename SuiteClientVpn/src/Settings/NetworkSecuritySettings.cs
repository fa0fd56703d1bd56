using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Rpc;
using Foundation.Rpc.Client;
using Suite.Client.Communication;
using Suite.Client.Vpn.Communication;
using Suite.Common.Vpn.Communication.Commands;
using Suite.Common.Vpn.Communication.Queries;

namespace Suite.Client.Vpn.Settings
{
	/// <summary>
	/// Provides access to network settings.
	/// </summary>
	internal sealed class NetworkSecuritySettings : NotifyPropertyChanged, INetworkSecuritySettings, IInitializable, IDisposable
	{
		/// <summary>
		/// The service management.
		/// </summary>
		private readonly IServiceManagement serviceManagement;

		/// <summary>
		/// The actions to be performed when communication with a service gets invalidated.
		/// </summary>
		private readonly ICommunicationInvalidatedActions communicationInvalidatedActions;

		/// <summary>
		/// The container for all disposables.
		/// </summary>
		private readonly DisposableBag disposables = new(1);

		/// <summary>
		/// true if secure wireless connections are enabled; otherwise false.
		/// </summary>
		private bool secureWirelessConnections;

		/// <summary>
		/// Initializes a new instance of the <see cref="NetworkSecuritySettings"/> class.
		/// </summary>
		/// <param name="serviceManagement">The service management.</param>
		/// <param name="communicationInvalidatedActions">
		/// The actions to be performed when communication with a service gets invalidated.
		/// </param>
		public NetworkSecuritySettings(
			IServiceManagement serviceManagement,
			ICommunicationInvalidatedActions communicationInvalidatedActions)
		{
			Check.NotNull(serviceManagement, nameof(serviceManagement));
			Check.NotNull(communicationInvalidatedActions, nameof(communicationInvalidatedActions));

			this.serviceManagement = serviceManagement;
			this.communicationInvalidatedActions = communicationInvalidatedActions;
		}

		/// <summary>
		/// Gets or sets a value indicating whether secure wireless connections are enabled.
		/// </summary>
		public bool SecureWirelessConnections
		{
			get => secureWirelessConnections;
			set
			{
				// The command goes to the service only when the value actually changes, so setting
				// the same value again sends nothing.
				if (SetProperty(ref secureWirelessConnections, value))
				{
					// When the service cannot be reached the local value stays changed even though
					// the service never received it.
					try
					{
						serviceManagement.Execute(new UpdateVpnSettingsCommand
						{
							SecureWirelessConnections = secureWirelessConnections,
						});
					}
					catch (ServiceCommunicationException)
					{
						// We don't want to crash the app just because the service is
						// unavailable.
					}
				}
			}
		}

		/// <summary>
		/// Initializes the component.
		/// </summary>
		public void Initialize()
		{
			// Registered so that settings are pulled again each time communication with the
			// service is invalidated; disposing this instance drops the registration.
			disposables
				.Add(communicationInvalidatedActions.RegisterVpnAction(UpdateSettingsAsync));
		}
		
		/// <summary>
		/// Updates the settings.
		/// </summary>
		private async Task UpdateSettingsAsync()
		{
			try
			{
				var response = await serviceManagement
					.RequestAsync(new VpnSettingsQuery())
					.ConfigureAwait(false);

				// Assigning through the property triggers an update command back to the service
				// when the fetched value differs from the local one.
				SecureWirelessConnections = response.SecureWirelessConnections;
			}
			catch (ServiceCommunicationException)
			{
				// We don't want to crash the app just because the service is
				// unavailable.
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
