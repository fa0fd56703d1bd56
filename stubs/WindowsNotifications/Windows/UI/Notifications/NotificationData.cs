// Stand-in for the WinRT type Windows.UI.Notifications.NotificationData: the bound values of a toast
// and the sequence number that orders their updates.
using System.Collections.Generic;

namespace Windows.UI.Notifications
{
    public sealed class NotificationData
    {
        public NotificationData(IEnumerable<KeyValuePair<string, string>> initialValues)
        {
            foreach (var value in initialValues)
            {
                Values[value.Key] = value.Value;
            }
        }

        public IDictionary<string, string> Values { get; } = new Dictionary<string, string>();

        public uint SequenceNumber { get; set; }
    }
}
