/*
 * Collects the content of a classic balloon notification through chained calls that each return
 * the builder. AddArgument, AddText, AddHeader, AddAppLogo, SetKey and SetDuration record values.
 * Inline images, buttons, audio, expiration, timestamp and progress bars are accepted and
 * discarded. CreateNotification passes the builder to the factory, which reads these properties
 * through IClassicNotificationBuilder to make the notification. Tag and group are exposed only
 * through the base builder interface.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Foundation.Annotations;

namespace Foundation.SystemNotifications.Windows7
{
    [ApplicationComponent]
    [AutoInject(typeof(ISystemNotificationBuilder))]
    [AutoInject(typeof(IClassicNotificationBuilder))]
    internal class ClassicNotificationBuilder : IClassicNotificationBuilder
    {
        private readonly ISystemNotificationManager _notificationManager;
        private readonly ISystemNotificationFactory _notificationFactory;
        /// <summary>
        /// Arguments keep insertion order, and duplicate keys are allowed. They are handed back to
        /// the app when the balloon is clicked.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> _arguments;
        /// <summary>
        /// Text pieces are joined with line breaks as they are added.
        /// </summary>
        private readonly StringBuilder _text;
        private string _tag;
        private string _group;
        private string _title;
        private int _timeout;
        private Uri _appLogo;

        internal ClassicNotificationBuilder(ISystemNotificationManager notificationManager, ISystemNotificationFactory notificationFactory)
        {
            _arguments = new List<KeyValuePair<string, string>>();
            _text = new StringBuilder();
            _notificationManager = Check.NotNull(notificationManager, nameof(notificationManager));
            _notificationFactory = Check.NotNull(notificationFactory, nameof(notificationFactory));
        }

        public IEnumerable<KeyValuePair<string, string>> Arguments => _arguments;

        public string Title
        {
            get => _title;
            private set => _title = value;
        }

        public string Text => _text.ToString();

        public int Timeout
        {
            get => _timeout;
            private set => _timeout = value;
        }

        public Uri AppLogo
        {
            get => _appLogo;
            private set => _appLogo = value;
        }
        string ISystemNotificationBuilder.Tag => _tag;

        string ISystemNotificationBuilder.Group => _group;

        ISystemNotificationManager ISystemNotificationBuilder.NotificationManager => _notificationManager;

        public ISystemNotificationBuilder AddArgument(string key, object value)
        {
            Check.NotNull(key, nameof(key));

            // A null value is stored as null. Any other value uses its own ToString, so 42 becomes
            // "42".
            _arguments.Add(new KeyValuePair<string, string>(key, value != null ? value.ToString() : null));
            return this;
        }

        public ISystemNotificationBuilder AddText(string text, int? hintMaxLines = null, string language = null)
        {
            Check.NotNull(text, nameof(text));

            // The first piece goes in bare, and later ones get a NewLine in front:
            // AddText("a").AddText("b") yields "a", a newline, then "b". The line-count hint and
            // the language are ignored.
            _text.Append(_text.Length == 0 ? text : Environment.NewLine + text);
            return this;
        }

        public ISystemNotificationBuilder AddInlineImage(Uri uri, SystemNotificationImageCrop crop = SystemNotificationImageCrop.Default)
        {
            return this;
        }

        public ISystemNotificationBuilder AddAppLogo(Uri uri, SystemNotificationImageCrop crop = SystemNotificationImageCrop.Default)
        {
            AppLogo = uri;
            return this;
        }

        public ISystemNotificationBuilder AddButton(string content, IEnumerable<KeyValuePair<string, string>> arguments, SystemNotificationButtonSettings settings = null)
        {
            return this;
        }

        public ISystemNotificationBuilder AddHeader(string title, IEnumerable<KeyValuePair<string, string>> arguments)
        {
            // The header's arguments are ignored. A later call replaces the title.
            Title = Check.NotNull(title, nameof(title));
            return this;
        }

        public ISystemNotificationBuilder SetAudio(Uri uri, bool? cyclic = null)
        {
            return this;
        }

        public ISystemNotificationBuilder SetExpirationTime(DateTime expirationTime)
        {
            return this;
        }

        public ISystemNotificationBuilder SetKey(string tag, string group = null)
        {
            // A tag is required and the group is optional. Calling this again overwrites both.
            _tag = Check.NotNull(tag, nameof(tag));
            _group = group;
            return this;
        }

        public ISystemNotificationBuilder SetTimestamp(DateTime timestamp)
        {
            return this;
        }

        public ISystemNotificationBuilder SetDuration(TimeSpan duration)
        {
            // Convert.ToInt32 rounds the milliseconds to the nearest integer, so 2.5 s gives 2500.
            // A duration beyond the int range throws OverflowException.
            Timeout = Convert.ToInt32(duration.TotalMilliseconds);
            return this;
        }

        public ISystemNotificationBuilder AddProgressBar(string status, string title = null, double? value = null, string valueString = null)
        {
            return this;
        }

        public ISystemNotification CreateNotification()
        {
            // Each call builds a new notification from the builder's current state.
            return _notificationFactory.CreateNotification(this);
        }
    }
}
