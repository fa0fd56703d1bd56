/*
 * Notification variant exposing its underlying ToastNotification and a settable Dismissed flag.
 */
using Windows.UI.Notifications;

namespace Foundation.SystemNotifications.Windows10
{
    internal interface IWin10Toast :
        ISystemNotification
    {
        ToastNotification ToastNotification { get;  }

        bool Dismissed { get; set; }
    }
}
