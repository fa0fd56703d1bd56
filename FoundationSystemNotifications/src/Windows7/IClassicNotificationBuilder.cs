/*
 * Builder variant exposing read-only Title, Text, Timeout, AppLogo and Arguments, matching
 * IClassicNotification member for member, beside the general builder methods.
 */
using System;
using System.Collections.Generic;
using Windows.Data.Xml.Dom;

namespace Foundation.SystemNotifications.Windows7
{
    internal interface IClassicNotificationBuilder : ISystemNotificationBuilder
    {
        string Title { get;  }
        string Text { get;  }

        int Timeout { get;  }

        Uri AppLogo { get;  }

        IEnumerable<KeyValuePair<string, string>> Arguments { get;  }
    }
}
