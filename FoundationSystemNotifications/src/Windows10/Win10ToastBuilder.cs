/*
 * Builds Windows 10 toast content through chained calls that each return the builder. Visuals,
 * audio, buttons and duration go into a toolkit ToastContentBuilder. Tag, group, expiration and
 * progress-bar values stay in fields and are applied only when ToastNotification is read.
 * Progress-bar text goes into the XML only as binding keys, and the real strings travel as
 * notification data. CreateNotification passes the builder back to its factory.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Foundation.Annotations;
using Foundation.SystemNotifications.Base;
using Microsoft.Toolkit.Uwp.Notifications;
using ToastNotification = Windows.UI.Notifications.ToastNotification;
using NotificationData = Foundation.SystemNotifications.NotificationData;

namespace Foundation.SystemNotifications.Windows10
{
	internal class Win10ToastBuilder : IWin10ToastBuilder
	{
		private readonly ISystemNotificationManager _notificationManager;
		private readonly ISystemNotificationFactory _notificationFactory;
		/// <summary>
		/// Holds the toast XML content. Every method except SetKey and SetExpirationTime writes
		/// into it.
		/// </summary>
		private readonly ToastContentBuilder _toastContentBuilder;

		internal Win10ToastBuilder(ISystemNotificationManager notificationManager, ISystemNotificationFactory notificationFactory)
		{
			_toastContentBuilder = new ToastContentBuilder();
			_notificationManager = Check.NotNull(notificationManager, nameof(notificationManager));
			_notificationFactory = Check.NotNull(notificationFactory, nameof(notificationFactory));
		}

		/// <summary>
		/// Null means unset. The ToastNotification getter copies a value onto the toast only when
		/// it is non-null, and otherwise leaves the platform default.
		/// </summary>
		private string _tag;
		private string _group;
		private DateTime? _expirationTime;
		/// <summary>
		/// Maps each progress binding key to its initial string. It stays null until AddProgressBar
		/// runs.
		/// </summary>
		private Dictionary<string, string> _progressBarData;

		public ToastNotification ToastNotification
		{
			get
			{
				// Each read builds a new ToastNotification from the current XML. Two reads
				// therefore give distinct objects, and content added between them appears only in
				// the later one.
				var toastNotification = new ToastNotification(_toastContentBuilder.GetToastContent().GetXml());

				if (_tag != null)
					toastNotification.Tag = _tag;

				if (_group != null)
					toastNotification.Group = _group;

				if (_expirationTime != null)
					toastNotification.ExpirationTime = _expirationTime;

				// The initial progress values go in as notification data, so that the binding keys
				// written by AddProgressBar resolve to real text when the toast is shown.
				if (ProgressBarData != null)
					toastNotification.Data = Win10ToastHelper.ConvertNotificationData(new NotificationData { Values = new ReadOnlyDictionary<string, string>(ProgressBarData) });

				return toastNotification;
			}
		}

		public Dictionary<string, string> ProgressBarData
		{
			get { return _progressBarData; }
			private set { _progressBarData = value; }
		}

		string ISystemNotificationBuilder.Tag => _tag;
		string ISystemNotificationBuilder.Group => _group;
		ISystemNotificationManager ISystemNotificationBuilder.NotificationManager => _notificationManager;

		public ISystemNotificationBuilder AddArgument(string key, object value)
		{
			Check.NotNull(key, nameof(key));

			// A null value adds a key-only argument. Any other value is stored as its ToString()
			// text, so 42 becomes "42".
			if (value == null)
				_toastContentBuilder.AddArgument(key);
			else
				_toastContentBuilder.AddArgument(key, value.ToString());

			return this;
		}

		public ISystemNotificationBuilder AddText(string text, int? hintMaxLines = null, string language = null)
		{
			Check.NotNull(text, nameof(text));
			_toastContentBuilder.AddText(text, hintMaxLines: hintMaxLines, language: language);
			return this;
		}

		public ISystemNotificationBuilder AddInlineImage(Uri uri, SystemNotificationImageCrop crop = SystemNotificationImageCrop.Default)
		{
			Check.NotNull(uri, nameof(uri));

			AdaptiveImageCrop convertedCrop;

			// Maps the library crop enum onto the toolkit's own. An undefined value, such as a
			// cast integer, throws ArgumentOutOfRangeException.
			switch (crop)
			{
				case SystemNotificationImageCrop.Default:
					convertedCrop = AdaptiveImageCrop.Default;
					break;
				case SystemNotificationImageCrop.None:
					convertedCrop = AdaptiveImageCrop.None;
					break;
				case SystemNotificationImageCrop.Circle:
					convertedCrop = AdaptiveImageCrop.Circle;
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(crop), crop, null);
			}

			_toastContentBuilder.AddInlineImage(uri, hintCrop: convertedCrop);
			return this;
		}

		public ISystemNotificationBuilder AddAppLogo(Uri uri, SystemNotificationImageCrop crop = SystemNotificationImageCrop.Default)
		{
			Check.NotNull(uri, nameof(uri));

			ToastGenericAppLogoCrop convertedCrop;

			switch (crop)
			{
				case SystemNotificationImageCrop.Default:
					convertedCrop = ToastGenericAppLogoCrop.Default;
					break;
				case SystemNotificationImageCrop.None:
					convertedCrop = ToastGenericAppLogoCrop.None;
					break;
				case SystemNotificationImageCrop.Circle:
					convertedCrop = ToastGenericAppLogoCrop.Circle;
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(crop), crop, null);
			}

			_toastContentBuilder.AddAppLogoOverride(uri, convertedCrop);
			return this;
		}

		public ISystemNotificationBuilder AddButton(string content, IEnumerable<KeyValuePair<string, string>> arguments, SystemNotificationButtonSettings settings = null)
		{
			Check.NotNull(content, nameof(content));
			Check.NotNull(arguments, nameof(arguments));

			// When settings are omitted, a default SystemNotificationButtonSettings supplies the
			// ButtonType and ActivationType used below.
			if (settings == null)
				settings = new SystemNotificationButtonSettings();

			// A dismiss button carries no arguments, so this branch ignores the arguments
			// sequence, although it must still be non-null.
			if (settings.ButtonType == SystemNotificationButtonType.Dismiss)
			{
				var toastButtonDismiss = new ToastButtonDismiss(content);
				_toastContentBuilder.AddButton(toastButtonDismiss);
			}
			else
			{
				var toastButton = new ToastButton()
					.SetContent(content);
				// With background activation, a click delivers the button's arguments to the app
				// without opening a window. They come back through the manager's activation event.
				toastButton.ActivationType = ToastActivationType.Background;
				foreach (var argument in arguments)
				{
					if (argument.Value == null)
						toastButton.AddArgument(argument.Key);
					else
						toastButton.AddArgument(argument.Key, argument.Value);
				}

				// PendingUpdate keeps the toast visible after the click so it can be updated in
				// place.
				toastButton.ActivationOptions = new ToastActivationOptions
				{
					AfterActivationBehavior = ConvertAfterActivationType(settings.ActivationType)
				};
				_toastContentBuilder.AddButton(toastButton);
			}
			return this;
		}

		public ISystemNotificationBuilder AddHeader(string title, IEnumerable<KeyValuePair<string, string>> arguments)
		{
			Check.NotNull(title, nameof(title));
			Check.NotNull(arguments, nameof(arguments));

			var toastArguments = new ToastArguments();
			foreach (var argument in arguments)
			{
				toastArguments.Add(argument.Key, argument.Value);
			}
			// The title is also the header id, so headers with equal titles are treated as one
			// header.
			_toastContentBuilder.AddHeader(title, title, toastArguments.ToString());

			return this;
		}

		public ISystemNotificationBuilder SetAudio(Uri uri, bool? cyclic = null)
		{
			// A null uri adds a silent ToastAudio, which suppresses the default notification
			// sound.
			if (uri == null)
				_toastContentBuilder.AddAudio(new ToastAudio { Silent = true });
			else
				_toastContentBuilder.AddAudio(uri, cyclic);

			return this;
		}

		public ISystemNotificationBuilder SetExpirationTime(DateTime expirationTime)
		{
			_expirationTime = expirationTime;
			return this;
		}

		/// <summary>
		/// The tag is required and the group is optional. Together they address the toast in the
		/// manager's UpdateNotification and RemoveNotification.
		/// </summary>
		public ISystemNotificationBuilder SetKey(string tag, string @group = null)
		{
			_tag = Check.NotNull(tag, nameof(tag));
			_group = group;
			return this;
		}

		public ISystemNotificationBuilder SetTimestamp(DateTime timestamp)
		{
			_toastContentBuilder.AddCustomTimeStamp(timestamp);
			return this;
		}

		public ISystemNotificationBuilder SetDuration(TimeSpan duration)
		{
			// Only zero gives Short. Any other length, such as 5 seconds or one minute, gives
			// Long.
			_toastContentBuilder.SetToastDuration(duration == TimeSpan.Zero ? ToastDuration.Short : ToastDuration.Long);
			return this;
		}

		public ISystemNotificationBuilder AddProgressBar(string status, string title = null, double? value = null, string valueString = null)
		{
			Check.NotNull(status, nameof(status));

			// Each call starts a fresh dictionary, which replaces the data from any earlier
			// AddProgressBar call.
			ProgressBarData = new Dictionary<string, string>();

			// Status is always bound. Title, value and value string are bound only when supplied.
			var adaptiveProgressBar = new AdaptiveProgressBar()
			{
				Status = new BindableString(Win10ToastHelper.ProgressBarStatusKey)
			};
			ProgressBarData[Win10ToastHelper.ProgressBarStatusKey] = status;

			if (title != null)
			{
				adaptiveProgressBar.Title = new BindableString(Win10ToastHelper.ProgressBarTitleKey);
				ProgressBarData[Win10ToastHelper.ProgressBarTitleKey] = title;
			}

			if (value != null)
			{
				adaptiveProgressBar.Value = new BindableProgressBarValue(Win10ToastHelper.ProgressBarValueKey);
				// The invariant culture keeps the decimal point fixed, so 0.75 is stored as "0.75"
				// even where the current culture would write "0,75".
				ProgressBarData[Win10ToastHelper.ProgressBarValueKey] = value.Value.ToString(CultureInfo.InvariantCulture);
			}
			else
			{
				// Without a value the bar is indeterminate, and no value key is put in the data.
				adaptiveProgressBar.Value = AdaptiveProgressBarValue.Indeterminate;
			}

			if (valueString != null)
			{
				adaptiveProgressBar.ValueStringOverride = new BindableString(Win10ToastHelper.ProgressBarValueStringKey);
				ProgressBarData[Win10ToastHelper.ProgressBarValueStringKey] = valueString;
			}

			_toastContentBuilder.AddVisualChild(adaptiveProgressBar);

			return this;
		}

		/// <summary>
		/// The factory decides the concrete type. With Win10ToastFactory it is a Win10Toast that
		/// wraps this builder.
		/// </summary>
		public ISystemNotification CreateNotification()
		{
			return _notificationFactory.CreateNotification(this);
		}

		private static ToastAfterActivationBehavior ConvertAfterActivationType(SystemNotificationButtonAfterActivationType e)
		{
			switch (e)
			{
				case SystemNotificationButtonAfterActivationType.Default:
					return ToastAfterActivationBehavior.Default;
				case SystemNotificationButtonAfterActivationType.PendingUpdate:
					return ToastAfterActivationBehavior.PendingUpdate;
				default:
					throw new ArgumentOutOfRangeException(nameof(e), e, null);
			}
		}
	}
}
