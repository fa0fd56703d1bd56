using System;
using System.Collections.Generic;

namespace Foundation.SystemNotifications
{
    /// <summary>
    /// Entry point for showing, updating and removing alerts, and the source of activation events.
    /// </summary>
    public interface ISystemNotificationManager
    {
        /// <summary>
        /// Raised when the user clicks a notification or one of its buttons.
        /// </summary>
        event EventHandler<SystemNotificationActivatedEventArgs> OnActivated;

        /// <summary>
        /// Mute audio of notifications. Only Win10 for now.
        /// </summary>
        bool IsSilent { get; set; }

        /// <summary>
        /// Builders in this list run on every new builder, so anything added here affects all later
        /// notifications.
        /// </summary>
        internal IList<ISystemNotificationAutoBuilder> SystemNotificationAutoBuilders { get; }

        /// <returns>True or False if the process was activated by a notification or null if not specified.</returns>
        bool? WasCurrentProcessActivatedFromNotification();

        /// <summary>
        /// Returns a new builder tied to this manager, ready for chained calls.
        /// </summary>
        ISystemNotificationBuilder CreateNotificationBuilder();

        /// <summary>
        /// Show a system notification
        /// </summary>
        void ShowNotification(ISystemNotification notification);

        /// <returns>True if notification is still shown.</returns>
        bool UpdateNotification(ISystemNotification notification, NotificationData data);


        /// <summary>
        /// Remove a displayed notification.
        /// </summary>
        void RemoveNotification(string tag, string group = null);

        /// <summary>
        /// Remove all notifications of the same group.
        /// </summary>
        void RemoveNotifications(string group);

        /// <summary>
        /// Clear all displayed notifications.
        /// </summary>
        void ClearNotifications();
    }
}
