/*
 * Translates raw unicast address notifications from an injected source into three typed events for
 * added, changed and removed rows. The constructor subscribes its handler and then enables the
 * source, and Dispose undoes both steps in the opposite order. Each instance therefore holds one
 * enable count on the source for its whole lifetime. Each notification is routed by its type to
 * exactly one of the three events.
 */
using System;

using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Networking;

namespace Foundation.Networking.UnicastIPAddress
{
    internal sealed class UnicastIPAddressEvents : IUnicastIPAddressEvents, IDisposable
    {
        #region Event Definitions

        public event ValueEventHandler<UnicastIPAddressRow> RowAdded;

        public event ValueEventHandler<UnicastIPAddressRow> RowChanged;

        public event ValueEventHandler<UnicastIPAddressRow> RowRemoved;

        #endregion

        #region Private Readonly Fields

        private readonly IUnicastIPAddressNotificationSource NotificationSource;

        #endregion

        #region Construction

        public UnicastIPAddressEvents(IUnicastIPAddressNotificationSource notificationSource)
        {
            NotificationSource = notificationSource.NotNull(nameof(notificationSource));

            // Subscribing before Enable means that notifications delivered as soon as the source
            // registers already reach this handler.
            NotificationSource.UnicastIPAddressChanged += HandleUnicastIPAddressChanged;
            NotificationSource.Enable();
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // With the reference-counted source, Disable only releases the native registration
            // when this is the last outstanding Enable.
            NotificationSource.Disable();
            NotificationSource.UnicastIPAddressChanged -= HandleUnicastIPAddressChanged;
        }

        #endregion

        #region Private Methods

        private void HandleUnicastIPAddressChanged(object sender, UnicastIPAddressRowEventArgs e)
        {
            ValueEventHandler<UnicastIPAddressRow> eventHandler;

            // The shown source drops Initial notifications, so with it only Add, Delete and
            // ParameterChange are expected here. Any other type throws from inside the
            // notification callback.
            switch (e.Type)
            {
                case MibNotificationType.Add:
                    eventHandler = RowAdded;
                    break;

                case MibNotificationType.Delete:
                    eventHandler = RowRemoved;
                    break;

                case MibNotificationType.ParameterChange:
                    eventHandler = RowChanged;
                    break;

                default:
                    throw new NotImplementedException($"A method for the notification '{e.Type}' is missing.");
            }

            // Only the row is forwarded to subscribers. The notification type is expressed by
            // which of the three events fires.
            eventHandler.SafeEmit(this, e.UnicastIPAddressRow, null);
        }

        #endregion
    }
}
