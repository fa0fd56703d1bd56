namespace Suite.Client.Vpn.Presentation.ViewModels;

using System;

using Foundation.Common;
using Foundation.Composition;

using Suite.Client.Vpn.Connection;

/// <summary>Shows the state of a connection.</summary>
internal sealed class ConnectionStateObservable : NotifyPropertyChanged, IInitializable, IDisposable {
	private readonly IConnectionStateInfo ConnectionStateInfo;
	/// <summary>
	/// Initialize writes this field directly, so the starting state raises no change notification;
	/// only later events do.
	/// </summary>
	private ConnectionState state;

	/// <summary>Gets the current connection state.</summary>
	public ConnectionState State {
		get => this.state;
		private set => SetProperty(ref this.state, value);
	}

	/// <summary>Initializes a new instance of <see cref="ConnectionStateObservable"/>.</summary>
	/// <param name="connectionStateInfo">Connection state information.</param>
	public ConnectionStateObservable(IConnectionStateInfo connectionStateInfo) {
		this.ConnectionStateInfo = connectionStateInfo;
	}

	/// <inheritdoc/>
	public void Initialize() {
		// Set the initial connection state.
		this.state = this.ConnectionStateInfo.State;

		// Subscribe to state change events.
		this.ConnectionStateInfo.StateChanged += this.handleStateChangedEvent;
	}

	/// <inheritdoc cref="IDisposable.Dispose()"/>
	public void Dispose() {
		// Unsubscribe from state change events.
		this.ConnectionStateInfo.StateChanged -= this.handleStateChangedEvent;
	}

	/// <summary>
	/// Assigns through State rather than the field so that bindings are told of each new value.
	/// </summary>
	private void handleStateChangedEvent(object? sender, ValueEventArgs<ConnectionState> e) {
		// Change exposed state.
		this.State = e.Value;
	}
}
