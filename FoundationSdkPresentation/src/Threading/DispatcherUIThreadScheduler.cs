/*
 * Adapts a WPF dispatcher to the UI thread scheduler interface: access checks and synchronous and
 * asynchronous invocation pass straight through to the wrapped dispatcher. Frames let a caller
 * block in a nested message loop. A frame's Push blocks the calling thread in that loop until
 * Dispose on the same frame clears its Continue flag, while UI messages keep being processed.
 * Before the loop starts, any mouse capture held by one of the application's windows is released.
 */
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using Foundation.Annotations;

namespace Foundation.Sdk.Presentation.Threading
{
    /// <summary>
    /// Provides a UI thread scheduler based on a dispatcher.
    /// </summary>
    public sealed class DispatcherUIThreadScheduler : IUIThreadScheduler
    {
        #region Fields

        private readonly Dispatcher mDispatcher;

        #endregion

        #region IUIThreadScheduler Members

        public bool CheckAccess() => mDispatcher.CheckAccess();

        public T Invoke<T>(System.Func<T> func)
            => mDispatcher.Invoke<T>(func);

        public Task<T> InvokeAsync<T>(System.Func<T> func, CancellationToken cancellationToken)
            => mDispatcher.InvokeAsync<T>(func, DispatcherPriority.Normal, cancellationToken).Task;

        public IUIThreadSchedulerFrame CreateFrame()
            => new DispatcherSchedulingFrame();

        #endregion

        #region Public Methods
        /// <summary>
        /// Initializes a new object using the specified dispatcher.
        /// </summary>
        /// <param name="dispatcher">The dispatcher instance to use.</param>
        public DispatcherUIThreadScheduler(Dispatcher dispatcher)
        {
            Check.NotNull(dispatcher, nameof(dispatcher));
            mDispatcher = dispatcher;
        }
        #endregion

        #region DispatcherSchedulingFrame

        private sealed class DispatcherSchedulingFrame : IUIThreadSchedulerFrame
        {
            private readonly DispatcherFrame mFrame;

            public DispatcherSchedulingFrame()
            {
                mFrame = new DispatcherFrame();
            }

            public void Push()
            {
                // must release mouse capture on current window
                ReleaseCapture();

                // PushFrame does not return until mFrame.Continue becomes false, and messages keep
                // being dispatched meanwhile.
                Dispatcher.PushFrame(mFrame);
            }

            public void Dispose()
            {
                mFrame.Continue = false;
            }

            private static class NativeMethods
            {
                [DllImport("user32.dll", CharSet = CharSet.Auto)]
                public static extern System.IntPtr GetCapture();
            }

            private static void ReleaseCapture()
            {
                // GetCapture reports the window holding mouse capture for the calling thread, or
                // zero when none does.
                var handle = NativeMethods.GetCapture();
                if (handle != System.IntPtr.Zero)
                {
                    // if current capture window belongs to our application, force to release
                    foreach (System.Windows.Window window in System.Windows.Application.Current.Windows)
                    {
                        // Only application windows are compared; a capture held by a window not in
                        // Application.Current.Windows is left as it is.
                        if (new WindowInteropHelper(window).Handle == handle)
                        {
                            // this couldn't return false because we clearly own the capturing window
                            if (Mouse.Capture(window))
                            {
                                window.ReleaseMouseCapture();
                            }
                            break;
                        }
                    }
                }
            }
        }

        #endregion
    }
}
