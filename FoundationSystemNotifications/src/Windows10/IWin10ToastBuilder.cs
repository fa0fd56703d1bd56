/*
 * Builder variant exposing its ToastNotification and a mutable string-keyed dictionary of
 * progress-bar data.
 */
using System.Collections.Generic;
using Windows.UI.Notifications;

namespace Foundation.SystemNotifications.Windows10
{
    internal interface IWin10ToastBuilder :
        ISystemNotificationBuilder
    {
        ToastNotification ToastNotification { get; }

        Dictionary<string, string> ProgressBarData { get; }
    }
}
