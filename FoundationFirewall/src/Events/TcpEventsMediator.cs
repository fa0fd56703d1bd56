/*
 * Relays TCP connection, data, CanReceive and CanSend notifications to the subscribers of its
 * seven events. Each On method takes one parameters object and checks it for null. It then raises
 * the matching event with this instance as sender, and logs rather than rethrows anything thrown
 * while doing so. The methods share only the static logger, and nothing here enforces an order
 * between them.
 */
#region Using Directives

using System;
using System.Globalization;

using Foundation.Annotations;
using Foundation.Common;

using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using PublicAPIAttribute = JetBrains.Annotations.PublicAPIAttribute;

using NLog;

#endregion

// ReSharper disable CheckNamespace
namespace Foundation.Firewall.Events
// ReSharper restore CheckNamespace
{
    #region Type TcpEventsMediator

    internal sealed class TcpEventsMediator : ITcpEvents, ITcpEventsInternal
    {
        #region Fields

        /// <summary>
        /// Shared by all instances and set once in the static constructor, so every logged failure
        /// carries this class's logger name.
        /// </summary>
        [ItemNotNull]
        private static readonly ILogger Logger;

        #endregion

        #region Events

        /// <summary>
        /// ConnectRequest, Connected and Closed carry connection parameters, Receive and Send carry
        /// data parameters, and CanReceive and CanSend carry only connection-id parameters.
        /// </summary>
        [PublicAPI]
        public event ValueEventHandler<ITcpConnectionEventParameters> ConnectRequest;

        [PublicAPI]
        public event ValueEventHandler<ITcpConnectionEventParameters> Connected;

        [PublicAPI]
        public event ValueEventHandler<ITcpConnectionEventParameters> Closed;

        [PublicAPI]
        public event ValueEventHandler<ITcpDataEventParameters> Receive;

        [PublicAPI]
        public event ValueEventHandler<ITcpDataEventParameters> Send;

        [PublicAPI]
        public event ValueEventHandler<IConnectionIdEventParameters> CanReceive;

        [PublicAPI]
        public event ValueEventHandler<IConnectionIdEventParameters> CanSend;

        #endregion

        #region Methods

        public void OnConnectRequest([NotNull] ITcpConnectionEventParameters parameters)
        {
            // The check sits outside the try block, so anything it throws reaches the caller
            // instead of being logged.
            Check.NotNull(parameters, nameof(parameters));

            try
            {
                ConnectRequest.Emit(this, parameters);
            }
            catch (Exception e)
            {
                // Swallowing the exception stops a failing subscriber from breaking the caller's
                // flow. The {TcpEvent} placeholder is filled with the event's name, for example
                // "ConnectRequest", so the log shows which event failed.
                Logger.Error(e, CultureInfo.InvariantCulture, "An exception was thrown in {TcpEvent}", nameof(ConnectRequest));
            }
        }

        public void OnConnected([NotNull] ITcpConnectionEventParameters parameters)
        {
            Check.NotNull(parameters, nameof(parameters));

            try
            {
                Connected.Emit(this, parameters);
            }
            catch (Exception e)
            {
                Logger.Error(e, CultureInfo.InvariantCulture, "An exception was thrown in {TcpEvent}", nameof(Connected));
            }
        }

        public void OnClosed([NotNull] ITcpConnectionEventParameters parameters)
        {
            Check.NotNull(parameters, nameof(parameters));

            try
            {
                Closed.Emit(this, parameters);
            }
            catch (Exception e)
            {
                Logger.Error(e, CultureInfo.InvariantCulture, "An exception was thrown in {TcpEvent}", nameof(Closed));
            }
        }

        /// <summary>
        /// Applies the same check, raise and log pattern as the connection handlers to
        /// notifications that carry data parameters.
        /// </summary>
        public void OnReceive([NotNull] ITcpDataEventParameters parameters)
        {
            Check.NotNull(parameters, nameof(parameters));

            try
            {
                Receive.Emit(this, parameters);
            }
            catch (Exception e)
            {
                Logger.Error(e, CultureInfo.InvariantCulture, "An exception was thrown in {TcpEvent}", nameof(Receive));
            }
        }

        public void OnSend([NotNull] ITcpDataEventParameters parameters)
        {
            Check.NotNull(parameters, nameof(parameters));

            try
            {
                Send.Emit(this, parameters);
            }
            catch (Exception e)
            {
                Logger.Error(e, CultureInfo.InvariantCulture, "An exception was thrown in {TcpEvent}", nameof(Send));
            }
        }

        /// <summary>
        /// Passes only connection-id parameters, and a failure here is logged under the name
        /// "CanReceive".
        /// </summary>
        public void OnCanReceive([NotNull] IConnectionIdEventParameters parameters)
        {
            Check.NotNull(parameters, nameof(parameters));

            try
            {
                CanReceive.Emit(this, parameters);
            }
            catch (Exception e)
            {
                Logger.Error(e, CultureInfo.InvariantCulture, "An exception was thrown in {TcpEvent}", nameof(CanReceive));
            }
        }

        public void OnCanSend([NotNull] IConnectionIdEventParameters parameters)
        {
            Check.NotNull(parameters, nameof(parameters));

            try
            {
                CanSend.Emit(this, parameters);
            }
            catch (Exception e)
            {
                Logger.Error(e, CultureInfo.InvariantCulture, "An exception was thrown in {TcpEvent}", nameof(CanSend));
            }
        }

        #endregion

        /// <summary>
        /// Runs once before the class is first used, so Logger is assigned before any On method can
        /// reach its catch block.
        /// </summary>
        static TcpEventsMediator()
        {
            Logger = LogManager.GetCurrentClassLogger();
        }
    }

    #endregion
}
