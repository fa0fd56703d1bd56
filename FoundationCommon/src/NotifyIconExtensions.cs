using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Foundation.Common
{
    public static class NotifyIconExtensions
    {
        private const int NIM_MODIFY = 0x00000001;
        private const int NIF_INFO = 0x00000010;
        private const int NIIF_USER = 0x00000004;
        private const int NIIF_LARGE_ICON = 0x00000020;

        /// <summary>
        /// Shows a balloon tip with the image as its icon; without an image, a tip without icon.
        /// The image is used as it is shown and may be disposed afterwards.
        /// </summary>
        public static void ShowBalloonTip(this NotifyIcon notifyIcon, int timeout, string tipTitle, string tipText, Bitmap? icon)
        {
            if (icon == null || !TryShowWithIcon(notifyIcon, timeout, tipTitle, tipText, icon))
            {
                notifyIcon.ShowBalloonTip(timeout, tipTitle, tipText, icon == null ? ToolTipIcon.None : ToolTipIcon.Info);
            }
        }

        /// <summary>
        /// The tray icon's window and id are not public, so they are read from its fields; false
        /// when they cannot be.
        /// </summary>
        private static bool TryShowWithIcon(NotifyIcon notifyIcon, int timeout, string tipTitle, string tipText, Bitmap icon)
        {
            var window = typeof(NotifyIcon).GetField("window", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(notifyIcon) as NativeWindow;
            var id = typeof(NotifyIcon).GetField("id", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(notifyIcon);
            if (window == null || window.Handle == IntPtr.Zero || !(id is int iconId))
            {
                return false;
            }

            var hIcon = icon.GetHicon();
            try
            {
                var data = new NOTIFYICONDATA
                {
                    cbSize = Marshal.SizeOf(typeof(NOTIFYICONDATA)),
                    hWnd = window.Handle,
                    uID = iconId,
                    uFlags = NIF_INFO,
                    uTimeoutOrVersion = timeout,
                    szInfoTitle = tipTitle ?? string.Empty,
                    szInfo = tipText ?? string.Empty,
                    dwInfoFlags = NIIF_USER | NIIF_LARGE_ICON,
                    hBalloonIcon = hIcon,
                };
                return Shell_NotifyIcon(NIM_MODIFY, ref data);
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                return false;
            }
            finally
            {
                DestroyIcon(hIcon);
            }
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern bool Shell_NotifyIcon(int message, ref NOTIFYICONDATA data);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr icon);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct NOTIFYICONDATA
        {
            public int cbSize;
            public IntPtr hWnd;
            public int uID;
            public int uFlags;
            public int uCallbackMessage;
            public IntPtr hIcon;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szTip;
            public int dwState;
            public int dwStateMask;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string szInfo;
            public int uTimeoutOrVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string szInfoTitle;
            public int dwInfoFlags;
            public Guid guidItem;
            public IntPtr hBalloonIcon;
        }
    }
}
