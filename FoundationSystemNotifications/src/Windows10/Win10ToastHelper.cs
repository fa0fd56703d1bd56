/*
 * Holds the shared progress-bar binding keys and converts library notification data into the
 * Windows data object used when showing or updating toasts. It also tests whether toast
 * notifications work at all.
 */
using System;
using System.Windows.Forms;
using Microsoft.Toolkit.Uwp.Notifications;
using NotificationData = Foundation.SystemNotifications.NotificationData;
using Windows.UI.Notifications;
using System.Linq;

namespace Foundation.SystemNotifications.Windows10
{
	/// <summary>
	/// Windows 10 Toast Helper
	/// </summary>
	internal static class Win10ToastHelper
	{
		/// <summary>
		/// These keys must match between the XML bindings that Win10ToastBuilder writes and the
		/// data values sent later.
		/// </summary>
		internal const string ProgressBarStatusKey = "progressStatus";
		internal const string ProgressBarTitleKey = "progressTitle";
		internal const string ProgressBarValueKey = "progressValue";
		internal const string ProgressBarValueStringKey = "progressValueString";

		internal static Windows.UI.Notifications.NotificationData ConvertNotificationData(NotificationData data)
		{
			return new Windows.UI.Notifications.NotificationData(data.Values.Select(x => new System.Collections.Generic.KeyValuePair<string, string>(x.Key, x.Value)))
			{
				SequenceNumber = Convert.ToUInt32(data.SequenceNumber)
			};
		}

		/// <summary>
		/// Any exception from reading the toast history is taken to mean notifications are
		/// unavailable.
		/// </summary>
		internal static bool IsNotificationsAvailable()
		{
			try
			{
				ToastNotificationManagerCompat.History.GetHistory();
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
