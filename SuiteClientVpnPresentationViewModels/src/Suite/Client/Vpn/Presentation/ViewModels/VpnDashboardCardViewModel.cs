/*
 * Presents a VPN protection card by turning the connection state and the network details child
 * into a toggle, a busy flag, a location and two status strings. OnInitialize reads the current
 * state once, and each later StateChanged event is handled the same way: both pass the state to
 * OnUpdatePresentation, which resets the toggle field and raises change notices. Setting the
 * toggle goes the other way, asking the connection service to connect or disconnect.
 */
using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Vpn;
using Suite.Client.Presentation.ViewModels;
using Suite.Client.Presentation.Workflows;
using Suite.Client.Vpn.Connection;
using Suite.Client.Vpn.Locations;
using Suite.Client.Vpn.Presentation.Workflows;

namespace Suite.Client.Vpn.Presentation.ViewModels
{
	internal sealed class VpnDashboardCardViewModel : ViewModel, IVpnDashboardCardViewModel
	{
		#region 字段

		private readonly IConnectionService _connectionService;
		private readonly IConnectionStateInfo _connectionStateInfo;
		private readonly ILocationsProvider _locationsProvider;
		/// <summary>
		/// Follows the reported connection state rather than the user's last choice, because
		/// OnUpdatePresentation overwrites it on every state update.
		/// </summary>
		private bool _isNetworkProtectionEnabled;
		private readonly IPresentationCommand _openDetailsCommand;
		private readonly INetworkDetailsViewModel _networkDetails;

		#endregion

		#region 构造函数

		public VpnDashboardCardViewModel(
			IWorkflowManager workflowManager,
			IConnectionService connectionService,
			IConnectionStateInfo connectionStateInfo,
			IFactory<IVpnWorkflow> vpnWorkflowFactory,
			INetworkDetailsViewModel networkDetailsViewModel,
			ILocationsProvider locationsProvider)
		{
			Check.NotNull(connectionService, nameof(connectionService));
			Check.NotNull(connectionStateInfo, nameof(connectionStateInfo));
			Check.NotNull(locationsProvider, nameof(locationsProvider));

			_connectionService = connectionService;
			_connectionStateInfo = connectionStateInfo;
			_locationsProvider = locationsProvider;
			_networkDetails = networkDetailsViewModel;

			// The factory is called inside the lambda, so each run of the command starts a newly
			// created VPN workflow.
			_openDetailsCommand = new AsyncCommand(() => workflowManager.RunAsync(vpnWorkflowFactory.CreateTransient()));
		}

		#endregion

		#region 属性

		public int Order => 1;
		public IPresentationCommand OpenDetailsCommand => _openDetailsCommand;
		[Child] public INetworkDetailsViewModel NetworkDetails => _networkDetails;
		public bool IsNetworkProtectionEnabled
		{
			get => _isNetworkProtectionEnabled;
			set
			{
				RaisePropertySet(value);
				// Only requests a change. The backing field is reset from the new state when
				// StateChanged fires.
				UpdateConnectionState(value);
			}
		}
		public bool IsBusy
		{
			get
			{
				var state = _connectionStateInfo.State;
				// NoSubscription counts as busy along with the two transitional states. For
				// example, Connecting gives true, while Connected or Disconnected gives false.
				return state is ConnectionState.Connecting or ConnectionState.Disconnecting or ConnectionState.NoSubscription;
			}
		}
		public string Location => _locationsProvider.Location;
		public string ConnectionStatus => HandleConnectionStatus();
		public string ConnectionStatusDescription => HandleConnectionStatusDescription();

		#endregion

		#region 关联事件

		protected override void OnInitialize()
		{
			// Seeds the toggle and the status strings from the current state, so the card is
			// correct before any StateChanged event arrives.
			OnUpdatePresentation(_connectionStateInfo.State);
		}

		protected override IEnumerable<IDisposable> ProvideSubscriptions()
		{
			// ConnectionStatus and ConnectionStatusDescription are rebound to IsSecure, and
			// ConnectionStatus is also rebound to IsConnectedToNetwork, which it reads.
			yield return this.Bind(() => NetworkDetails.IsSecure, () => ConnectionStatus);
			yield return this.Bind(() => NetworkDetails.IsConnectedToNetwork, () => ConnectionStatus);
			yield return this.Bind(() => NetworkDetails.IsSecure, () => ConnectionStatusDescription);
			yield return this.Bind(() => _locationsProvider.Location, () => Location);
			// The add and remove lambdas let the binding both attach OnUpdateConnection to the
			// state info's event and detach it again.
			yield return EventBinding.Bind<ValueEventArgs<ConnectionState>>(
				value => _connectionStateInfo.StateChanged += value,
				value => _connectionStateInfo.StateChanged -= value,
				OnUpdateConnection
				);
		}

		private void OnUpdatePresentation(ConnectionState state)
		{
			// Connecting already turns the toggle on and Disconnecting turns it off, so the switch
			// flips as soon as a transition starts. Every notice is needed because each of these
			// properties is computed from the state.
			_isNetworkProtectionEnabled = state is ConnectionState.Connected or ConnectionState.Connecting;
			RaisePropertyChanged(nameof(IsNetworkProtectionEnabled));
			RaisePropertyChanged(nameof(IsBusy));
			RaisePropertyChanged(nameof(ConnectionStatus));
			RaisePropertyChanged(nameof(ConnectionStatusDescription));
		}

		/// <summary>
		/// Returns empty when there is no network, and also for Connecting, Disconnecting and
		/// NoSubscription, so a headline appears only for Connected or Disconnected.
		/// </summary>
		private string HandleConnectionStatus() =>
			NetworkDetails.IsConnectedToNetwork
			   ? _connectionStateInfo.State switch
			   {
				   ConnectionState.Connected => "You're protected",
				   ConnectionState.Disconnected => "You're exposed",
				   _ => string.Empty
			   }
			   : string.Empty;

		/// <summary>
		/// For Disconnected, a secure network yields the connection-issues text and an insecure one
		/// yields the network-settings text. Any state outside the five listed throws
		/// ArgumentOutOfRangeException when this is read.
		/// </summary>
		private string HandleConnectionStatusDescription() =>
			_connectionStateInfo.State switch
			{
				ConnectionState.Connected => "Protected by Calvelix",
				ConnectionState.Disconnected =>
					NetworkDetails.IsSecure
						 ? "Unsafe due to connection issues"
						 : "Unsafe due to network settings",
				ConnectionState.Connecting => "Connecting",
				ConnectionState.Disconnecting => "Disconnecting",
				ConnectionState.NoSubscription => "Subscription is over",
				_ => throw new ArgumentOutOfRangeException()
			};

		private void UpdateConnectionState(bool value)
		{
			if (value)
			{
				Connect();
			}
			else
			{
				Disconnect();
			}
		}

		private void OnUpdateConnection(ValueEventArgs<ConnectionState> args) => OnUpdatePresentation(args.Value);
		/// <summary>
		/// Both requests carry VpnConnectionReason.UI.
		/// </summary>
		private void Connect() => _connectionService.ConnectAsync(VpnConnectionReason.UI);
		private void Disconnect() => _connectionService.DisconnectAsync(VpnConnectionReason.UI);

		#endregion
	}
}
