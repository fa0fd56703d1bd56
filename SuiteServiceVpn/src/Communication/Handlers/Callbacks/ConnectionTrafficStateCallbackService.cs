/*
 * Notifies RPC clients of changes in the connection traffic state reported by
 * IConnectionHealthStatus. A factory registered in the constructor reads ConnectionTrafficState,
 * and Initialize hooks ConnectionTrafficStateChanged so that each change calls Send. Dispose
 * detaches the handler and then disposes the registration.
 */
using Suite.Common.Vpn.Communication.Callbacks;
using Suite.Service.Communication.Handlers;
using Suite.Service.Vpn.Connection;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Rpc.Server;
using Foundation.Vpn.Diagnostics;

namespace Suite.Service.Vpn.Communication.Handlers.Callbacks
{
    [ExportAs(typeof(ICallbackService))]
    internal sealed class ConnectionTrafficStateCallbackService : ICallbackService
    {
        /// <summary>
        /// Holds the injected connectionHealthStatus; the field name differs from the parameter
        /// name, but both refer to the same object.
        /// </summary>
        private readonly IConnectionHealthStatus connectionHealthCheck;
        private readonly ICallbackRegistration callbackRegistration;

        public ConnectionTrafficStateCallbackService(
            IConnectionHealthStatus connectionHealthStatus,
            ICallbackRegistrar callbackRegistrar)
        {
            Check.NotNull(connectionHealthStatus, nameof(connectionHealthStatus));
            Check.NotNull(callbackRegistrar, nameof(callbackRegistrar));
            connectionHealthCheck = connectionHealthStatus;
            callbackRegistration = callbackRegistrar.Register(CreateConnectionTrafficStateCallback);
        }

        public void Initialize()
        {
            connectionHealthCheck.ConnectionTrafficStateChanged += ConnectionTrafficStateChanged;
        }

        public void Dispose()
        {
            connectionHealthCheck.ConnectionTrafficStateChanged -= ConnectionTrafficStateChanged;
            callbackRegistration.Dispose();
        }

        /// <summary>
        /// The first parameter is the sender and the second is the event data; neither is read,
        /// because Send takes nothing.
        /// </summary>
        private void ConnectionTrafficStateChanged(object e, Foundation.Common.ValueEventArgs<ConnectionTrafficState> o)
        {
            callbackRegistration.Send();
        }

        private ConnectionTrafficStateCallback CreateConnectionTrafficStateCallback()
        {
            // Reads the current property value rather than the value carried by the change event.
            return new ConnectionTrafficStateCallback()
            {
                ConnectionTrafficState = connectionHealthCheck.ConnectionTrafficState
            };
        }
    }
}
