using System;
using System.Collections.Generic;
using Windows.UI.Notifications;

namespace Foundation.SystemNotifications
{
    /// <summary>
    /// Fluent builder: each method returns the builder so calls can be chained, and
    /// CreateNotification ends the chain.
    /// </summary>
    public interface ISystemNotificationBuilder
    {

        /// <summary>
        /// Internal so only this assembly reads the key set through SetKey.
        /// </summary>
        internal string Tag { get; }

        internal string Group { get; }

        /// <summary>
        /// Manager the builder was created for; the finished notification keeps it for later
        /// updates.
        /// </summary>
        internal ISystemNotificationManager NotificationManager { get; }


        /// <summary>
        /// Stores a key and value that travel with the notification and come back on activation.
        /// </summary>
        ISystemNotificationBuilder AddArgument(string key, object value);

        /// <summary>
        /// Adds a text content to the notification.
        /// This method can be used to build custom views for Win10Toast.
        /// </summary>
        ISystemNotificationBuilder AddText(string text, int? hintMaxLines = null, string language = null);

        /// <summary>
        /// Add an Image to the notifications content. 
        /// This method can be used to build a custom views for Win10Notification.
        /// On Win7 it replaces the normal Notification Icon. (Its recommended to log it to document for a good UI).
        /// </summary>
        ISystemNotificationBuilder AddInlineImage(Uri uri, SystemNotificationImageCrop crop = SystemNotificationImageCrop.Default);

        /// <summary>
        /// Overrides the default app logo in the Win10Notification.
        /// On Win7 it replaces the normal Notification Icon. (Its recommended to log it to document for a good UI).
        /// </summary>
        ISystemNotificationBuilder AddAppLogo(Uri uri, SystemNotificationImageCrop crop = SystemNotificationImageCrop.Default);

        /// <summary>
        /// Adds a new button to the notification content.
        /// </summary>
        /// <param name="content">The button caption.</param>
        /// <param name="arguments">The button arguments or ImageUri.</param>
        /// <param name="settings">A set of settings how the button should behave after activation.</param>
        ISystemNotificationBuilder AddButton(string content, IEnumerable<KeyValuePair<string, string>> arguments, SystemNotificationButtonSettings settings = null);

        /// <summary>
        /// Adds a bold text containes as headline to the notification. This method has no affect on Win7 notifications.
        /// </summary>
        ISystemNotificationBuilder AddHeader(string title, IEnumerable<KeyValuePair<string, string>> arguments);

        /// <summary>
        /// Overrides the audio that is played once a notification is displayed. This method has no affect on Win7 notifications.
        /// </summary>
        /// <param name="uri">Select standard audios by setting "arguments/ms-winsoundevent:Notification.IM".</param>
        /// <param name="cyclic">If audio is set to cyclic it plays until the toast is dismissed otherwise once.</param>
        ISystemNotificationBuilder SetAudio(Uri uri, bool? cyclic = null);

        /// <summary>
        /// Forces the notification on Win10 to expire at the given time. On Win7 it sets the timeout.
        /// On Win10 you may potentially revive apps activation tasks that where pending while expired.
        /// </summary>
        ISystemNotificationBuilder SetExpirationTime(DateTime expirationTime);

        /// <summary>
        /// Sets the unique tag and group of the notification.
        /// </summary>
        ISystemNotificationBuilder SetKey(string tag, string group = null);

        /// <summary>
        /// Overrides the notifications timestamp.
        /// </summary>
        ISystemNotificationBuilder SetTimestamp(DateTime timestamp);

        /// <summary>
        /// Forces the toast to be displayed longer than default (5s -> 25s or longer with reactivation timers). Once the toast
        /// is dismissed it must not be shown again. Not supported on Win7.
        /// </summary>
        ISystemNotificationBuilder SetDuration(TimeSpan duration);


        /// <summary>
        /// Adds a progress bar to the notification content that can be updated later on.
        /// </summary>
        /// <param name="status">The text status (e.g. searching update)</param>
        /// <param name="title">The text title (e.g. flowflocus545.exe)</param>
        /// <param name="value">Null for indeterminate state, 0-1 for value</param>
        /// <param name="valueString">The text that is right aligned above the progress bar. (e.g. 30/100 MB)</param>
        ISystemNotificationBuilder AddProgressBar(string status, string title = null, double? value = null, string valueString = null);

        /// <summary>
        /// Produces the notification from the collected settings; showing it is a separate step
        /// through the manager.
        /// </summary>
        ISystemNotification CreateNotification();

    }
}
