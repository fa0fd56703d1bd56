/*
 * Event data for an activated system notification, carrying its argument pairs and user input
 * pairs; only this assembly can create instances.
 */
using Foundation.Common;
using System.Collections.Generic;

namespace Foundation.SystemNotifications
{
  public class SystemNotificationActivatedEventArgs : ChainEventArgs
  {
    /// <summary>
    /// Both sequences are stored as given, with no null checks.
    /// </summary>
    internal SystemNotificationActivatedEventArgs(IEnumerable<KeyValuePair<string, string>> argument, IEnumerable<KeyValuePair<string, object>> userInput)
    {
      Argument = argument;
      UserInput = userInput;
    }

    public IEnumerable<KeyValuePair<string, string>> Argument { get; }

    public IEnumerable<KeyValuePair<string, object>> UserInput { get; }
  }
}
