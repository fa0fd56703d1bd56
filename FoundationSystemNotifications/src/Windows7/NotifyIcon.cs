/*
 * Wraps a Windows Forms NotifyIcon: it forwards the balloon click event and shows balloon tips. A
 * logo bitmap is loaded from the Uri's local file path and cached by that path for later calls.
 * Dispose frees the cached bitmaps.
 */
using System;
using System.Collections.Generic;
using Foundation.Common;

namespace Foundation.SystemNotifications.Windows7
{
	public sealed class NotifyIcon : INotifyIcon
	{
		private readonly System.Windows.Forms.NotifyIcon _notifyIcon;
		private readonly Dictionary<string, System.Drawing.Bitmap> _bitmaps = new Dictionary<string, System.Drawing.Bitmap>();

		public NotifyIcon(System.Windows.Forms.NotifyIcon notifyIcon)
		{
			_notifyIcon = notifyIcon;
		}

		public event EventHandler BalloonTipClicked
		{
			add => _notifyIcon.BalloonTipClicked += value;
			remove => _notifyIcon.BalloonTipClicked -= value;
		}

		public void ShowBalloonTip(int timeout, string tipTitle, string tipText, Uri appLogo)
		{
			if (appLogo == null)
			{
				// The cast picks the bitmap overload for a null logo.
				_notifyIcon.ShowBalloonTip(timeout, tipTitle, tipText, (System.Drawing.Bitmap)null);
			}
			else
			{
				var key = appLogo.LocalPath;

				// Each logo file is loaded once and reused on later calls. Cached bitmaps stay
				// alive until Dispose.
				if (!_bitmaps.TryGetValue(key, out var bitmap))
				{
					bitmap = new System.Drawing.Bitmap(appLogo.LocalPath);
					_bitmaps[key] = bitmap;
				}

				_notifyIcon.ShowBalloonTip(timeout, tipTitle, tipText, bitmap);
			}
		}

		public void Dispose()
		{
			foreach (var bitmap in _bitmaps.Values)
			{
				bitmap.Dispose();
			}
		}
	}
}
