/*
 * Connects a routing-table notification source to three typed events. The constructor subscribes
 * to the source and enables it. Each change notification is logged and passed on as RowAdded,
 * RowChanged or RowRemoved according to its notification type. Dispose disables the source and
 * detaches the handler once.
 */
using System;
using System.Globalization;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Networking;
using NLog;

namespace Foundation.Networking.Routing
{
    internal sealed class RoutingTableEvents : IRoutingTableEvents, IDisposable
    {
        public RoutingTableEvents([NotNull] IRoutingTableNotificationSource notificationSource)
        {
            m_NotificationSource = Check.NotNull(notificationSource, "notificationSource");

            // The handler is attached before Enable, so it is already in place when the source
            // starts reporting.
            NotificationSource.RoutingTableChanged += HandleRoutingTableChanged;
            NotificationSource.Enable();
        }

        /// <summary>
        /// Invoked when a row has been added to the routing table.
        /// </summary>
        public event EventHandler<ValueEventArgs<IPForwardRow>> RowAdded;

        /// <summary>
        /// Invoked when a row has been deleted from the routing table.
        /// </summary>
        public event EventHandler<ValueEventArgs<IPForwardRow>> RowRemoved;

        /// <summary>
        /// Invoked when a row has been changed in the routing table.
        /// </summary>
        public event EventHandler<ValueEventArgs<IPForwardRow>> RowChanged;

        private IRoutingTableNotificationSource NotificationSource
        {
            get { return m_NotificationSource; }
        }

        public void Dispose()
        {
            // A repeated Dispose returns here, so the source is not disabled or unsubscribed
            // twice.
            if (m_IsDisposed)
                return;

            NotificationSource.Disable();
            NotificationSource.RoutingTableChanged -= HandleRoutingTableChanged;
            m_IsDisposed = true;
        }

        private void HandleRoutingTableChanged(object sender, IPForwardRowEventArgs e)
        {
            s_Logger.Trace(CultureInfo.InvariantCulture, "Received {0} - {1}.", e.Type, e.IPForwardRow);

            EventHandler<ValueEventArgs<IPForwardRow>> eventHandler;
            switch (e.Type)
            {
                case MibNotificationType.MibAddInstance:
                    eventHandler = RowAdded;
                    break;
                // A parameter notification means an existing row changed, so it maps to
                // RowChanged.
                case MibNotificationType.MibParameterNotification:
                    eventHandler = RowChanged;
                    break;
                case MibNotificationType.MibDeleteInstance:
                    eventHandler = RowRemoved;
                    break;
                default:
                    // Any other notification type throws inside this handler, which runs in the
                    // notification source's event path.
                    throw new NotImplementedException($"Not supported '{e.Type}'.");
            }

            // Subscribers receive only the row; the notification type is expressed by which event
            // is raised.
            eventHandler.SafeEmit(this, e.IPForwardRow);
        }

        private static readonly ILogger s_Logger = LogManager.GetCurrentClassLogger();

        private Boolean m_IsDisposed;

        [NotNull]
        private readonly IRoutingTableNotificationSource m_NotificationSource;
    }
}
