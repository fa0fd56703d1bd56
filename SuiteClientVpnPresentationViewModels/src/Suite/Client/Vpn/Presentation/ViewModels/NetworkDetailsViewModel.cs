/*
 * Exposes the primary network's name, security, wireless and connection status to the view,
 * reading each value from the network information on every get. Bindings from ProvideSubscriptions
 * pass refresh as the callback for each of the four values. Each refresh pushes a request into a
 * source that OnInitialize subscribes to through a one-second Throttle. The throttled handler
 * raises property-changed for all four names together, and cleanup disposes that subscription.
 */
namespace Suite.Client.Vpn.Presentation.ViewModels;

using System;
using System.Collections.Generic;

using Foundation.Common;
using Foundation.Common.Reactive;
using Foundation.Networking;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;

/// <summary>Represents primary network details.</summary>
internal sealed class NetworkDetailsViewModel : ViewModel, INetworkDetailsViewModel, IDisposable {
	private readonly ObservableSource<bool> refreshRequests = new();
	private readonly DisposableBag subscriptions = new(1);
	/// <summary>
	/// Throttle span used on refreshRequests, so a burst of bound changes yields far fewer
	/// property-changed rounds.
	/// </summary>
	private readonly TimeSpan throttle = TimeSpan.FromSeconds(1);
	private readonly IPrimaryNetworkInformation networkInformation;

	/// <inheritdoc cref="INetworkDetailsViewModel.Name"/>
	public string Name { get => networkInformation.Name; }

	/// <inheritdoc cref="INetworkDetailsViewModel.IsSecure"/>
	public bool IsSecure { get => networkInformation.IsSecure; }

	/// <inheritdoc cref="INetworkDetailsViewModel.IsWireless"/>
	public bool IsWireless { get => networkInformation.IsWireless; }

	/// <inheritdoc cref="INetworkDetailsViewModel.IsConnectedToNetwork"/>
	public bool IsConnectedToNetwork { get => networkInformation.IsConnectedToNetwork; }

	/// <summary>Initializes a new instance of the <see cref="NetworkDetailsViewModel"/>.</summary>
	/// <param name="networkInformation">Network information.</param>
	public NetworkDetailsViewModel(IPrimaryNetworkInformation networkInformation) {
		this.networkInformation = networkInformation;
	}

	public void Dispose() {
		this.subscriptions.Dispose();
	}

	/// <inheritdoc cref="ViewModel.ProvideSubscriptions"/>
	protected override IEnumerable<IDisposable> ProvideSubscriptions() {
		// Each binding only requests a refresh rather than raising a notification directly, so
		// notifications go through the throttle.
		yield return Bind(() => networkInformation.Name, refresh);
		yield return Bind(() => networkInformation.IsSecure, refresh);
		yield return Bind(() => networkInformation.IsWireless, refresh);
		yield return Bind(() => networkInformation.IsConnectedToNetwork, refresh);
	}

	protected override void OnInitialize() {
		base.OnInitialize();
		// The subscription is held in the bag so Dispose, also reached from OnCleanup, ends it.
		this.subscriptions.Add(this.refreshRequests.Throttle(this.throttle).Subscribe(onRefreshRequested));
	}

	protected override void OnCleanup() {
		base.OnCleanup();
		Dispose();
	}

	/// <summary>Refreshes the current details.</summary>
	private void refresh() => this.refreshRequests.Push(false);

	/// <summary>
	/// The pushed bool is ignored; a request does not tell which value changed, so all four names
	/// are raised.
	/// </summary>
	private void onRefreshRequested(bool e) {
		RaisePropertyChanged(nameof(Name));
		RaisePropertyChanged(nameof(IsSecure));
		RaisePropertyChanged(nameof(IsWireless));
		RaisePropertyChanged(nameof(IsConnectedToNetwork));
	}
}
