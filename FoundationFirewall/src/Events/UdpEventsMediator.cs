/*
 * Relays UDP socket notifications to subscribers. Each On method takes one parameters object,
 * checks it, and raises the event of the same name with this mediator as the sender. Any exception
 * raised while emitting is caught and logged at error level with the event's name, so it does not
 * reach the code that reported the notification. The methods share no state beyond their events'
 * subscriber lists and one static logger, and the code requires no call order.
 */
using System;
using System.Globalization;
using Foundation.Annotations;
using Foundation.Common;
using NLog;

namespace Foundation.Firewall.Events
{
    internal sealed class UdpEventsMediator : IUdpEvents, IUdpEventsInternal
    {
        #region Static Fields

        /// <summary>
        /// Shared by all instances. It is assigned once in the static constructor, which runs
        /// before any On method can use it.
        /// </summary>
        private static readonly ILogger Logger;

        #endregion

        #region Events

        public event ValueEventHandler<IUdpConnectionEventParameters> ConnectRequest;

        public event ValueEventHandler<IUdpSocketEventParameters> Created;

        public event ValueEventHandler<IUdpSocketEventParameters> Closed;

        public event ValueEventHandler<IUdpDataEventParameters> Receive;

        public event ValueEventHandler<IUdpDataEventParameters> Send;

        public event ValueEventHandler<IConnectionIdEventParameters> CanReceive;

        public event ValueEventHandler<IConnectionIdEventParameters> CanSend;

        #endregion

        #region Public methods

        public void OnConnectRequest(IUdpConnectionEventParameters parameters)
        {
            // The check is outside the try, so whatever it does with a null argument is not caught
            // by the handler below.
            Check.NotNull(parameters, nameof(parameters));

            try
            {
                // Handlers receive this mediator as the sender, not the object that called
                // OnConnectRequest.
                this.ConnectRequest.Emit(this, parameters);
            }
            catch (Exception e)
            {
                // The invariant culture keeps the message format the same on every locale. Using
                // nameof keeps the logged name in step with the event if it is renamed.
                UdpEventsMediator.Logger.Error(e, CultureInfo.InvariantCulture, "Error on emit event {0}",
                    nameof(ConnectRequest));
            }
        }

        /// <summary>
        /// Follows the same check, emit, and log pattern as OnConnectRequest, but for the Created
        /// event.
        /// </summary>
        public void OnCreated(IUdpSocketEventParameters parameters)
        {
            Check.NotNull(parameters, nameof(parameters));

            try
            {
                this.Created.Emit(this, parameters);
            }
            catch (Exception e)
            {
                UdpEventsMediator.Logger.Error(e, CultureInfo.InvariantCulture, "Error on emit event {0}",
                    nameof(Created));
            }
        }

        public void OnClosed(IUdpSocketEventParameters parameters)
        {
            Check.NotNull(parameters, nameof(parameters));

            try
            {
                this.Closed.Emit(this, parameters);
            }
            catch (Exception e)
            {
                UdpEventsMediator.Logger.Error(e, CultureInfo.InvariantCulture, "Error on emit event {0}",
                    nameof(Closed));
            }
        }

        public void OnReceive(IUdpDataEventParameters parameters)
        {
            Check.NotNull(parameters, nameof(parameters));

            try
            {
                this.Receive.Emit(this, parameters);
            }
            catch (Exception e)
            {
                UdpEventsMediator.Logger.Error(e, CultureInfo.InvariantCulture, "Error on emit event {0}",
                    nameof(Receive));
            }
        }

        public void OnSend(IUdpDataEventParameters parameters)
        {
            Check.NotNull(parameters, nameof(parameters));

            try
            {
                this.Send.Emit(this, parameters);
            }
            catch (Exception e)
            {
                // Like the other catches, this one logs and then returns normally, so the caller
                // cannot tell whether a Send handler failed.
                UdpEventsMediator.Logger.Error(e, CultureInfo.InvariantCulture, "Error on emit event {0}", nameof(Send));
            }
        }

        public void OnCanReceive(IConnectionIdEventParameters parameters)
        {
            Check.NotNull(parameters, nameof(parameters));

            try
            {
                this.CanReceive.Emit(this, parameters);
            }
            catch (Exception e)
            {
                UdpEventsMediator.Logger.Error(e, CultureInfo.InvariantCulture, "Error on emit event {0}",
                    nameof(CanReceive));
            }
        }

        /// <summary>
        /// The last of the seven relays. It differs from the others only in which event it raises.
        /// </summary>
        public void OnCanSend(IConnectionIdEventParameters parameters)
        {
            Check.NotNull(parameters, nameof(parameters));

            try
            {
                this.CanSend.Emit(this, parameters);
            }
            catch (Exception e)
            {
                UdpEventsMediator.Logger.Error(e, CultureInfo.InvariantCulture, "Error on emit event {0}",
                    nameof(CanSend));
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// NLog's GetCurrentClassLogger names the logger after this class.
        /// </summary>
        static UdpEventsMediator()
        {
            UdpEventsMediator.Logger = LogManager.GetCurrentClassLogger();
        }

        #endregion
    }
}
