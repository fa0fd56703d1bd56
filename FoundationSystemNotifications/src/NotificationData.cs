/*
 * Init-only holder of notification key/value pairs and a sequence number; Values defaults to an
 * empty read-only dictionary, not null.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Foundation.SystemNotifications
{
  public sealed class NotificationData
  {
    public IReadOnlyDictionary<string, string> Values { get; init; } = new ReadOnlyDictionary<string, string>(new Dictionary<string, string>(0));

    public int SequenceNumber { get; init; }
  }
}
