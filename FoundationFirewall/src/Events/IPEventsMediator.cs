/*
 * Forwards IP receive and send notifications to subscribers of IPReceive and IPSend. Null
 * parameters are rejected before raising, and any exception thrown while the event is emitted is
 * logged rather than propagated.
 */
namespace Foundation.Firewall.Events
{
    using System;
    using Foundation.Annotations;
    using Foundation.Common;

    internal sealed class IPEventsMediator : IIPEvents, IIPEventsInternal
    {
        private static readonly global::NLog.ILogger m_logger = global::NLog.LogManager.GetCurrentClassLogger();
        public event ValueEventHandler<IIPEventParameters> IPReceive;
        public event ValueEventHandler<IIPEventParameters> IPSend;

        public void OnIPReceive(IIPEventParameters parameters)
        {
            // Check.NotNull sits outside the try, so anything it throws reaches the caller instead
            // of being logged and ignored.
            Check.NotNull(parameters, nameof(parameters));

            try
            {
                IPReceive.Emit(this, parameters);
            }
            catch (Exception ex)
            {
                m_logger.Error(ex, $"An error occured while emitting {nameof(IPReceive)} event. Ignored...");
            }
        }

        public void OnIPSend(IIPEventParameters parameters)
        {
            Check.NotNull(parameters, nameof(parameters));

            try
            {
                // Same pattern as OnIPReceive: only exceptions raised during emission are caught
                // and logged.
                IPSend.Emit(this, parameters);
            }
            catch (Exception ex)
            {
                m_logger.Error(ex, $"An error occured while emitting {nameof(IPSend)} event. Ignored...");
            }
        }
    }
}
