using System;
using System.Windows;
using System.Windows.Shell;
using Foundation.Annotations;

namespace Foundation.Sdk.Presentation.Extensions
{
    public static class WindowExtensions
    {
        /// <summary>
        /// Windows may not support the Taskbar Item Info feature so this is a workaround.
        /// </summary>
        /// <param name="window">The window on which to set the Taskbar Item Info.</param>
        /// <param name="info">The information to set.</param>
        public static void SafeSetTaskbarItemInfo(this System.Windows.Window window, TaskbarItemInfo info)
        {
            Check.NotNull(window, nameof(window));

            try
            {
                window.TaskbarItemInfo = info;
            }
            catch (NotImplementedException)
            {
                // noop
            }
        }

        public static void BringToFront(this System.Windows.Window window)
        {
            Check.NotNull(window, nameof(window));

            // Show followed by Normal restores a hidden or minimised window before it is raised.
            if (window.WindowState == WindowState.Minimized || window.Visibility == Visibility.Hidden)
            {
                window.Show();
                window.WindowState = WindowState.Normal;
            }

            // Toggling Topmost puts a window that is not topmost into the foreground
            if (!window.Topmost)
            {
                window.Topmost = true;
                window.Topmost = false;
                return;
            }

            window.Activate();
        }
    }
}
