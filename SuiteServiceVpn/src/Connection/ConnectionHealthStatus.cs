using System;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Vpn;
using Foundation.Vpn.Diagnostics;

namespace Suite.Service.Vpn.Connection
{
    /// <summary>
    /// Follows the session events: traffic flows while a session runs, stops when its connection
    /// breaks, and is unknown without a session.
    /// </summary>
    internal sealed class ConnectionHealthStatus : IConnectionHealthStatus, IInitializable, IDisposable
    {
        private readonly IVpnSessionEvents _sessionEvents;
        private ConnectionTrafficState _connectionTrafficState;

        public ConnectionHealthStatus(IVpnSessionEvents sessionEvents)
        {
            _sessionEvents = Check.NotNull(sessionEvents, nameof(sessionEvents));
        }

        public event EventHandler<ValueEventArgs<ConnectionTrafficState>>? ConnectionTrafficStateChanged;

        public ConnectionTrafficState ConnectionTrafficState => _connectionTrafficState;

        public void Initialize()
        {
            _sessionEvents.SessionStarted += OnSessionRunning;
            _sessionEvents.SessionRestarted += OnSessionRunning;
            _sessionEvents.ConnectionBroken += OnConnectionBroken;
            _sessionEvents.SessionEnded += OnSessionEnded;
        }

        public void Dispose()
        {
            _sessionEvents.SessionStarted -= OnSessionRunning;
            _sessionEvents.SessionRestarted -= OnSessionRunning;
            _sessionEvents.ConnectionBroken -= OnConnectionBroken;
            _sessionEvents.SessionEnded -= OnSessionEnded;
        }

        private void OnSessionRunning(object? sender, ValueEventArgs<IVpnConnectionInfo> e) => SetState(ConnectionTrafficState.TrafficAllFine);

        private void OnConnectionBroken(object? sender, ValueEventArgs<IVpnConnectionInfo> e) => SetState(ConnectionTrafficState.TrafficInReceiveDropped);

        private void OnSessionEnded(object? sender, ValueEventArgs<IVpnConnectionInfo> e) => SetState(ConnectionTrafficState.Unknown);

        private void SetState(ConnectionTrafficState state)
        {
            // Only changes are told, as the client's status does.
            if (_connectionTrafficState != state)
            {
                _connectionTrafficState = state;
                ConnectionTrafficStateChanged.SafeInvoke(this, new ValueEventArgs<ConnectionTrafficState>(state));
            }
        }
    }
}
