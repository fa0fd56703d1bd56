// Stand-in for the desktop part of Microsoft.Toolkit.Uwp.Notifications (ToastNotificationManagerCompat),
// whose served net461 build needs the WinRT contracts. Toasts shown here go to an in-process history
// that stands for the Action Center; nothing is drawn on screen, so no toast is ever clicked and
// OnActivated is not raised by this stand-in.
using System;
using System.Linq;

namespace Microsoft.Toolkit.Uwp.Notifications
{
    /// <summary>
    /// Handler of a toast activation.
    /// </summary>
    public delegate void OnActivated(ToastNotificationActivatedEventArgsCompat e);

    public static class ToastNotificationManagerCompat
    {
        /// <summary>
        /// The argument the platform adds to the command line of a process it starts from a toast.
        /// </summary>
        private const string ToastActivatedLaunchArg = "-ToastActivated";

        private static readonly ToastNotificationHistoryCompat _history = new ToastNotificationHistoryCompat();

        public static event OnActivated OnActivated;

        public static ToastNotificationHistoryCompat History => _history;

        public static ToastNotifierCompat CreateToastNotifier()
        {
            return new ToastNotifierCompat(_history);
        }

        /// <summary>
        /// True when this process was started by a click on a toast.
        /// </summary>
        public static bool WasCurrentProcessToastActivated()
        {
            return Environment.GetCommandLineArgs().Contains(ToastActivatedLaunchArg);
        }

        /// <summary>
        /// Removes the app's toasts; the stand-in keeps no registration beyond them.
        /// </summary>
        public static void Uninstall()
        {
            _history.Clear();
        }
    }
}
