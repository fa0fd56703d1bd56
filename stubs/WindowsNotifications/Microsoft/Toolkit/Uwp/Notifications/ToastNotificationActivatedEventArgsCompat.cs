// Stand-in for Microsoft.Toolkit.Uwp.Notifications.ToastNotificationActivatedEventArgsCompat: the
// arguments of the clicked toast or button and the values of its inputs.
using System.Collections.Generic;

namespace Microsoft.Toolkit.Uwp.Notifications
{
    public sealed class ToastNotificationActivatedEventArgsCompat
    {
        internal ToastNotificationActivatedEventArgsCompat(string argument, IDictionary<string, object> userInput)
        {
            Argument = argument;
            UserInput = userInput;
        }

        public string Argument { get; }

        public IDictionary<string, object> UserInput { get; }
    }
}
