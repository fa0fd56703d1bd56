/*
 * Tray icon contract: shows a balloon tip from timeout, title, text and logo, and raises
 * BalloonTipClicked.
 */
using System;
using Foundation.Common;

namespace Foundation.SystemNotifications.Windows7
{
    public interface INotifyIcon
    {
        event EventHandler BalloonTipClicked;

        void ShowBalloonTip(int timeout, string tipTitle, string tipText, Uri appLogo);
    }
}
