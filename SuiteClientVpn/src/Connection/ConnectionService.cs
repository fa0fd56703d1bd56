/*
 * Tracks the VPN connection state reported by a separate service and sends connect and disconnect
 * commands to it. Callbacks from the callback observable either update State or go to the notify
 * mediator as events, with service failure codes translated into client failure values. The State
 * setter raises StateChanged only on a real change. Initialize must run to hook the communication
 * Drop event, which forces State to Disconnected. Dispose ends the callback subscriptions and
 * unhooks Drop.
 */
using System;
using System.Threading.Tasks;
using Foundation.Common;
using Foundation.Common.Reactive;
using Foundation.Rpc;
using Foundation.Rpc.Client;
using Suite.Common.Vpn;
using Suite.Common.Vpn.Communication;
using Suite.Common.Vpn.Communication.Callbacks;
using Suite.Common.Vpn.Communication.Commands;
using IInitializable = Foundation.Composition.IInitializable;

namespace Suite.Client.Vpn.Connection
{
    internal sealed class ConnectionService : IConnectionService, IConnectionStateInfo, IInitializable, IDisposable
    {
        private readonly IServiceManagement _serviceManagement;
        private readonly IServiceCommunication _serviceCommunication;
        private readonly ConnectionNotifyMediator _notifyMediator;
        private readonly IConnectLocationResolver _connectLocationResolver;
        /// <summary>
        /// Holds the three callback subscriptions made in the constructor so that Dispose can end
        /// them together.
        /// </summary>
        private readonly DisposableBag _subscriptions = new DisposableBag();

        /// <summary>
        /// Starts at the enum's default value until the first callback or drop sets it. It is
        /// written only through the State setter, so StateChanged stays in step with it.
        /// </summary>
        private ConnectionState _state;

        public ConnectionService(
            IServiceManagement serviceManagement,
            IServiceCommunication serviceCommunication,
            ConnectionNotifyMediator notifyMediator,
            IConnectLocationResolver connectLocationResolver,
            ICallbackObservable callbackObservable)
        {
            Foundation.Annotations.Check.NotNull(serviceManagement, nameof(serviceManagement));
            Foundation.Annotations.Check.NotNull(serviceCommunication, nameof(serviceCommunication));
            Foundation.Annotations.Check.NotNull(notifyMediator, nameof(notifyMediator));
            Foundation.Annotations.Check.NotNull(connectLocationResolver, nameof(connectLocationResolver));
            Foundation.Annotations.Check.NotNull(callbackObservable, nameof(callbackObservable));

            _serviceManagement = serviceManagement;
            _serviceCommunication = serviceCommunication;
            _notifyMediator = notifyMediator;
            _connectLocationResolver = connectLocationResolver;

            // The state follows the service's callbacks; failures and breaks go to the mediator.
            _subscriptions.Add(callbackObservable.GetObservable<ConnectionStateCallback>().Subscribe(OnConnectionState));
            _subscriptions.Add(callbackObservable.GetObservable<ConnectionBrokenCallback>().Subscribe(OnConnectionBroken));
            _subscriptions.Add(callbackObservable.GetObservable<FailedToConnectCallback>().Subscribe(OnFailedToConnect));
        }
        public event EventHandler<ValueEventArgs<ConnectionState>> StateChanged;

        public ConnectionState State
        {
            get => _state;
            private set
            {
                // Repeated callbacks carrying the same state are ignored. For example, from
                // Disconnected the callbacks Connected, Connected, Disconnected raise two events,
                // not three.
                if (_state != value)
                {
                    _state = value;
                    // Raised synchronously on whichever thread ran the setter, which is either the
                    // callback delivery or the Drop handler.
                    StateChanged?.Invoke(this, new ValueEventArgs<ConnectionState>(value));
                }
            }
        }

        public void Initialize()
        {
            // Subscribed here rather than in the constructor, so a dropped link does not reset
            // State until Initialize has run.
            _serviceCommunication.Drop += OnCommunication_Drop;
        }
        
        private void OnCommunication_Drop(object sender, DropEventArgs e)
        {
            // A lost link sets State to Disconnected whatever it was before. StateChanged is
            // raised unless State already was Disconnected.
            State = ConnectionState.Disconnected;
        }
        
        public void Dispose()
        {
            // After this, service callbacks no longer change State or reach the mediator.
            _subscriptions.Dispose();
            _serviceCommunication.Drop -= OnCommunication_Drop;
        }

        public async Task ConnectAsync(Reason reason)
        {
            // The location is resolved at call time, so a change in the locations provider applies
            // to the next connect. The task completes with ExecuteAsync, and any resulting state
            // arrives later through callbacks rather than from this call.
            await _serviceManagement.ExecuteAsync(new VpnConnectCommand
            {
                Location = _connectLocationResolver.ResolveConnectLocationCode(),
                Reason = reason
            }).ConfigureAwait(false);
        }

        public async Task ConnectAsync(string location, Reason reason)
        {
            // Uses the given location as it is, bypassing the resolver. It is not checked for null
            // here.
            await _serviceManagement.ExecuteAsync(new VpnConnectCommand
                {Location = location, Reason = reason})
                .ConfigureAwait(false);
        }

        public async Task DisconnectAsync(Reason reason)
        {
            // Like connecting, this does not set State itself. The new state comes from service
            // callbacks.
            await _serviceManagement.ExecuteAsync(new VpnDisconnectCommand
            {
                Reason = reason
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Maps the service's failure reason onto the client enum member by member, for nine named
        /// values.
        /// </summary>
        private static ConnectionFailure GetFailureByType(ConnectionFailedReason reason)
        {
            switch (reason)
            {
                case ConnectionFailedReason.Unknown:
                    return ConnectionFailure.Unknown;

                case ConnectionFailedReason.AdapterBusy:
                    return ConnectionFailure.AdapterBusy;

                case ConnectionFailedReason.AdapterDisabled:
                    return ConnectionFailure.AdapterDisabled;

                case ConnectionFailedReason.AdapterRemoved:
                    return ConnectionFailure.AdapterRemoved;

                case ConnectionFailedReason.HardwareDisabled:
                    return ConnectionFailure.HardwareDisabled;

                case ConnectionFailedReason.AdapterError:
                    return ConnectionFailure.AdapterError;

                case ConnectionFailedReason.IPCollision:
                    return ConnectionFailure.IPCollision;

                case ConnectionFailedReason.Canceled:
                    return ConnectionFailure.Canceled;

                case ConnectionFailedReason.VpnFailure:
                    return ConnectionFailure.VpnFailure;

                // Reached for any other value. Because this runs inside OnFailedToConnect, no
                // FailedToConnect event is raised for such a callback.
                default:
                    throw new ArgumentOutOfRangeException(nameof(reason), reason, null);
            }
        }

        private void OnConnectionState(ConnectionStateCallback e)
        {
            // Converts the service's state enum to the client one. An unmapped value makes
            // ToConnectionState throw, which leaves State unchanged.
            State = e.ConnectionState.ToConnectionState();
        }

        private void OnConnectionBroken(ConnectionBrokenCallback e)
        {
            _notifyMediator.OnConnectionBroken();
        }

        private void OnFailedToConnect(FailedToConnectCallback e)
        {
            // The failure is translated before the event args are built. The callback's
            // ConnectionReason is passed through as the event's Reason, and the args constructor
            // rejects null.
            _notifyMediator.OnFailedToConnect(new FailedToConnectEventArgs(GetFailureByType(e.FaultType), e.ConnectionReason));
        }
    }
}
