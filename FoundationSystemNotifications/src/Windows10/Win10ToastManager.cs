/*
 * Shows, updates and removes Windows 10 toasts through the toolkit's compatibility manager, and
 * forwards toast activations to subscribers of the base class. The constructor subscribes to a
 * static activation event and Dispose removes that handler. An undisposed manager therefore keeps
 * receiving activations and stays reachable. Toasts are addressed by the tag and optional group
 * set on the builder.
 */
using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.SystemNotifications.Base;
using Microsoft.Toolkit.Uwp.Notifications;
using NLog;

namespace Foundation.SystemNotifications.Windows10
{
	public sealed class Win10ToastManager : SystemNotificationManagerBase, IDisposable
	{
		private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

		public Win10ToastManager(ISystemNotificationFactory notificationFactory) : base(notificationFactory)
		{
			ToastNotificationManagerCompat.OnActivated += OnActivated;
		}

		private static SystemNotificationActivatedEventArgs ConvertActivatedEventArgs(ToastNotificationActivatedEventArgsCompat e)
		{
			return new SystemNotificationActivatedEventArgs(ToastArguments.Parse(e.Argument), e.UserInput);
		}

		public override bool? WasCurrentProcessActivatedFromNotification()
		{
			return ToastNotificationManagerCompat.WasCurrentProcessToastActivated();
		}

		public override bool UpdateNotification(ISystemNotification notification, NotificationData data)
		{
			Check.NotNull(notification, nameof(notification));
			Check.NotNull(data, nameof(data));

			// The cast assumes Win10ToastFactory created the notification. Any other
			// implementation throws InvalidCastException.
			var win10Toast = (IWin10Toast)notification;

			//calling update on a dismissed toast will throw an error
			if (win10Toast.Dismissed)
				return false;

			var convertNotificationData = Win10ToastHelper.ConvertNotificationData(data);
			// The group is passed only when it is set, matching how SetKey keyed the toast.
			var result = win10Toast.Group == null
				? ToastNotificationManagerCompat.CreateToastNotifier().Update(convertNotificationData, win10Toast.Tag)
				: ToastNotificationManagerCompat.CreateToastNotifier().Update(convertNotificationData, win10Toast.Tag, win10Toast.Group);

			switch (result)
			{
				case Windows.UI.Notifications.NotificationUpdateResult.Succeeded:
					return true;
				case Windows.UI.Notifications.NotificationUpdateResult.NotificationNotFound:
					// Marking the toast dismissed makes later updates return false at once,
					// without calling the notifier.
					win10Toast.Dismissed = true;
					return false;
				case Windows.UI.Notifications.NotificationUpdateResult.Failed:
					// Failed is raised as an exception, unlike a missing toast, which returns
					// false.
					throw new SystemNotificationException(nameof(Windows.UI.Notifications.NotificationUpdateResult.Failed) + ", notification failed to update");
				default:
					throw new NotImplementedException($"{typeof(Windows.UI.Notifications.NotificationUpdateResult)} '{result}' is not implemented.");
			}
		}

		public override void RemoveNotification(string tag, string group = null)
		{
			Check.NotNull(tag, nameof(tag));

			try
			{
				// Exceptions from removal are caught and discarded, so the caller cannot tell
				// whether a toast was removed.
				if (group == null)
					ToastNotificationManagerCompat.History.Remove(tag);
				else
					ToastNotificationManagerCompat.History.Remove(tag, group);
			}
			catch
			{
			}
		}

		public override void RemoveNotifications(string group)
		{
			Check.NotNull(group, nameof(group));

			ToastNotificationManagerCompat.History.RemoveGroup(group);
		}

		public override void ClearNotifications()
		{
			ToastNotificationManagerCompat.History.Clear();
		}

		public void Dispose()
		{
			ToastNotificationManagerCompat.OnActivated -= OnActivated;
		}

		protected override void ShowNotificationCore(ISystemNotification notification)
		{
			try
			{
				// The cast is inside the try, so a non-Win10 notification is logged like a show
				// failure rather than thrown.
				var win10Toast = (IWin10Toast)notification;

				ToastNotificationManagerCompat.CreateToastNotifier().Show(win10Toast.ToastNotification);
			}
			catch (Exception e)
			{
				Logger.Error(e, nameof(ShowNotificationCore));
			}
		}

		private void OnActivated(ToastNotificationActivatedEventArgsCompat e)
		{
			// Parses the raw argument string into key/value arguments before raising the base
			// class event.
			RaiseOnActivated(ConvertActivatedEventArgs(e));
		}
	}
}
