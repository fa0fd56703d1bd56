/*
 * Declares the VPN contract for system notifications: callers build them through a builder, remove
 * them by tag and optional group, and receive activation events.
 */
#region Using Directives

using System;

using Foundation.SystemNotifications;

#endregion

namespace Suite.Client.Vpn.Presentation.Notifications
{
    internal interface IVpnSystemNotificationManager
    {
#region Events

        event EventHandler<SystemNotificationActivatedEventArgs> OnActivated;

#endregion

#region Methods

        ISystemNotificationBuilder CreateNotificationBuilder();

        /// <summary>
        /// The group defaults to null, so callers may pass only the tag.
        /// </summary>
        void RemoveNotification(string tag, string group = null);

#endregion
    }
}
