/*
 * Notification variant carrying the title, text, timeout and logo values that
 * INotifyIcon.ShowBalloonTip accepts, plus key/value arguments.
 */
using System;
using System.Collections.Generic;
using Windows.Data.Xml.Dom;

namespace Foundation.SystemNotifications.Windows7
{
    internal interface IClassicNotification : ISystemNotification
    {
        string Title { get;  }
        string Text { get;  }

        int Timeout { get;  }

        Uri AppLogo { get;  }

        IEnumerable<KeyValuePair<string, string>> Arguments { get;  }
    }
}
