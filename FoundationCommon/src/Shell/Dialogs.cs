using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Foundation.Common.Shell
{
    /// <summary>
    /// The shell's own dialogs.
    /// </summary>
    public static class Dialogs
    {
        /// <summary>
        /// The dialog offers only file-system folders, in the resizable new style. The new style
        /// needs the calling thread initialized for COM as STA.
        /// </summary>
        private const uint BIF_RETURNONLYFSDIRS = 0x0001;
        private const uint BIF_NEWDIALOGSTYLE = 0x0040;

        /// <summary>
        /// Lets the user pick a folder; false when the dialog was cancelled.
        /// </summary>
        public static bool BrowseForFolder(IntPtr owner, string title, out string selectedDirectory)
        {
            selectedDirectory = string.Empty;
            var info = new BROWSEINFO
            {
                hwndOwner = owner,
                lpszTitle = title,
                ulFlags = BIF_RETURNONLYFSDIRS | BIF_NEWDIALOGSTYLE,
            };

            // A zero result means the user cancelled; selectedDirectory then stays empty.
            var list = SHBrowseForFolder(ref info);
            if (list == IntPtr.Zero)
            {
                return false;
            }

            try
            {
                // 260 is MAX_PATH, the buffer length SHGetPathFromIDList expects.
                var path = new StringBuilder(260);
                // This fails for folders with no file-system path. The result is then false even
                // though a folder was picked.
                if (!SHGetPathFromIDList(list, path))
                {
                    return false;
                }

                selectedDirectory = path.ToString();
                return true;
            }
            finally
            {
                // The shell allocates the item list with the COM task allocator. It is freed on
                // every path once the dialog returned one.
                Marshal.FreeCoTaskMem(list);
            }
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHBrowseForFolder(ref BROWSEINFO info);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern bool SHGetPathFromIDList(IntPtr list, StringBuilder path);

        /// <summary>
        /// Field order and types must match the native BROWSEINFO. Unicode strings pair with the
        /// Unicode shell functions.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct BROWSEINFO
        {
            public IntPtr hwndOwner;
            public IntPtr pidlRoot;
            public string? pszDisplayName;
            public string? lpszTitle;
            public uint ulFlags;
            public IntPtr lpfn;
            public IntPtr lParam;
            public int iImage;
        }
    }
}
