using System;
using System.Runtime.InteropServices;

namespace Foundation.Common.Interop
{
    /// <summary>
    /// A window handle.
    /// </summary>
    public readonly struct Hwnd
    {
        private Hwnd(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }

        public static Hwnd FromIntPtr(IntPtr handle) => new Hwnd(handle);

        /// <summary>
        /// Brings the window to the front and gives it the input; false when the system refused.
        /// </summary>
        public bool SetForeground() => SetForegroundWindow(Handle);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr handle);
    }
}
