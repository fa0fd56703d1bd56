/*
 * Holds one built toast's tag, group, platform ToastNotification and the builder's progress-bar
 * value map, and pushes progress updates through the notification manager. UpdateProgressBar needs
 * both that map and a tag. Each non-null argument is written into the shared map and into a fresh
 * per-call dictionary, and only that per-call set, with a sequence number, goes to the manager's
 * UpdateNotification. An argument whose key is not already in the map raises ArgumentException.
 * Dismissed is a plain flag that callers set and read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Foundation.Annotations;
using Windows.UI.Notifications;
using static Foundation.SystemNotifications.Windows10.Win10ToastHelper;

namespace Foundation.SystemNotifications.Windows10
{
    [ApplicationComponent]
    [AutoInject(typeof(IWin10Toast))]
    [AutoInject(typeof(ISystemNotification))]
    internal sealed partial class Win10Toast : IWin10Toast
    {
        private readonly ISystemNotificationManager _notificationManager;
        /// <summary>
        /// The keys present here are the only progress values UpdateProgressBar may change. Writes
        /// here keep the latest value of each key across calls.
        /// </summary>
        private readonly Dictionary<string, string> _progressBarValues;
        private readonly string _tag;
        private readonly string _group;
        private readonly ToastNotification _toastNotification;
        private bool _dismissed;

        internal Win10Toast(IWin10ToastBuilder notificationBuilder)
        {
            Check.NotNull(notificationBuilder, nameof(notificationBuilder));

            _notificationManager = notificationBuilder.NotificationManager;
            _tag = notificationBuilder.Tag;
            _group = notificationBuilder.Group;
            _toastNotification = notificationBuilder.ToastNotification;
            _progressBarValues = notificationBuilder.ProgressBarData;
        }

        public string Tag => _tag;

        public string Group => _group;

        public ToastNotification ToastNotification => _toastNotification;

        public bool Dismissed
        {
            get { return _dismissed; }
            set { _dismissed = value; }
        }

        ISystemNotificationManager ISystemNotification.NotificationManager => _notificationManager;

        public void UpdateProgressBar(string status, string title, double? value, string valueString, int sequenceNumber = 0)
        {
            // Without progress-bar data there is nothing to update, so the call is rejected.
            if (_progressBarValues == null)
                throw new InvalidOperationException();

            // An update without a tag is rejected before any value is touched.
            if (_tag == null)
                throw new InvalidOperationException();

            var values = new Dictionary<string, string>();

            UpdateValue(ProgressBarStatusKey, nameof(status), status, ref values);
            UpdateValue(ProgressBarTitleKey, nameof(title), title, ref values);
            // Invariant culture keeps the decimal point fixed: 0.5 becomes "0.5" even under a
            // culture that writes "0,5".
            UpdateValue(ProgressBarValueKey, nameof(value), value.HasValue ? value.Value.ToString(CultureInfo.InvariantCulture) : null, ref values);
            UpdateValue(ProgressBarValueStringKey, nameof(valueString), valueString, ref values);

            // Values holds only the arguments passed non-null. For example,
            // UpdateProgressBar(null, null, 0.75, null) sends just the value key, with "0.75".
            var data = new NotificationData
            {
                Values = new ReadOnlyDictionary<string, string>(values),
                SequenceNumber = sequenceNumber
            };

            _notificationManager.UpdateNotification(this, data);
        }

        private void UpdateValue(string valueKey, string valueName, string value, ref Dictionary<string, string> values)
        {
            // A null argument means "leave unchanged", so it is skipped without checking the key.
            if (value != null)
            {
                if (!_progressBarValues.ContainsKey(valueKey))
                {
                    ThrowValueNotInitialized(valueName);
                }

                _progressBarValues[valueKey] = value;
                values[valueKey] = value;
            }
        }

        [ExcludeFromCodeCoverage]
        private static void ThrowValueNotInitialized(string param)
        {
            throw new ArgumentException("The " + param + " hasn't been added via AddProgressBar, so we will not be able to update it later. Please ensure you call AddProgressBar if you plan on using a " + param);
        }
    }
}
