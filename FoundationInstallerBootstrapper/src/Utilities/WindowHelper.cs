/*
 * Polls for a top-level window with the given title, sleeping for interval between checks, until
 * it appears or the timeout passes.
 */
using System;
using System.Threading;
using Foundation.Common;
using Foundation.Installer.Bootstrapper.Interop;

namespace Foundation.Installer.Bootstrapper.Utilities
{
    public static class WindowHelper
    {
        public static bool WaitForWindow(string windowTitle, TimeSpan interval, TimeSpan timeout)
        {
            ValueStopwatch timeoutWatch = ValueStopwatch.StartNew();

            // Because this is a do loop, a zero timeout still checks once. Once the timeout has
            // passed, the loop exits after its sleep without a final check.
            do
            {
                if (UnsafeNativeMethods.FindWindowEx(IntPtr.Zero, IntPtr.Zero, null, windowTitle) != IntPtr.Zero)
                {
                    return true;
                }

                Thread.Sleep(interval);
            }
            while (timeoutWatch.Elapsed < timeout);

            return false;
        }
    }
}
