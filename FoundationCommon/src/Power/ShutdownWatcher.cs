using System;
using System.Threading;
using System.Windows.Forms;

namespace Foundation.Common.Power
{
    /// <summary>
    /// Watches the session end messages on a hidden window of its own thread and tells when a
    /// restart or logoff that was asked for is then cancelled.
    /// </summary>
    public sealed class ShutdownWatcher : IDisposable
    {
        private const int WM_QUERYENDSESSION = 0x0011;
        private const int WM_ENDSESSION = 0x0016;

        /// <summary>
        /// Start waits on this until the thread has set up its window and context, or has failed.
        /// </summary>
        private readonly ManualResetEventSlim _started = new ManualResetEventSlim();
        private Thread? _thread;
        private ApplicationContext? _context;
        private SynchronizationContext? _windowContext;

        public event EventHandler? RebootCancelled;

        public void Start()
        {
            if (_thread != null)
            {
                throw new InvalidOperationException("The watcher is already started.");
            }

            // A background thread, so it does not keep the process alive when Dispose is never
            // called.
            _thread = new Thread(Run) { IsBackground = true, Name = nameof(ShutdownWatcher) };
            // Windows Forms windows and message loops need an STA thread.
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.Start();
            // Once this returns, _context and _windowContext are set unless Run threw.
            _started.Wait();
        }

        public void Dispose()
        {
            // Only when the thread got as far as setting both contexts; otherwise there is no loop
            // to stop.
            if (_thread != null && _windowContext != null && _context != null)
            {
                var context = _context;
                // ExitThread has to run on the loop's own thread, hence the Post. Join then waits
                // until the window is destroyed.
                _windowContext.Post(_ => context.ExitThread(), null);
                _thread.Join();
            }

            _started.Dispose();
        }

        private void Run()
        {
            try
            {
                // The window is created before the loop and destroyed after it ends, both on this
                // thread, since a window belongs to the thread that created it.
                using var window = new MessageWindow(this);
                _context = new ApplicationContext();
                _windowContext = new WindowsFormsSynchronizationContext();
                SynchronizationContext.SetSynchronizationContext(_windowContext);
                _started.Set();
                Application.Run(_context);
            }
            finally
            {
                // Set again so Start does not wait forever when creating the window throws.
                _started.Set();
            }
        }

        private sealed class MessageWindow : NativeWindow, IDisposable
        {
            private readonly ShutdownWatcher _owner;
            private bool _endQueried;

            public MessageWindow(ShutdownWatcher owner)
            {
                _owner = owner;
                // Default CreateParams give a top-level window that is never shown; top-level
                // windows get the session end messages.
                CreateHandle(new CreateParams());
            }

            public void Dispose() => DestroyHandle();

            protected override void WndProc(ref Message m)
            {
                switch (m.Msg)
                {
                    case WM_QUERYENDSESSION:
                        // Remembered so that only an end this window was asked about is reported.
                        _endQueried = true;
                        break;
                    case WM_ENDSESSION:
                        // wParam is zero when the session does not end after all.
                        if (_endQueried && m.WParam == IntPtr.Zero)
                        {
                            // Raised on the watcher's own thread.
                            _owner.RebootCancelled?.Invoke(_owner, EventArgs.Empty);
                        }

                        // Cleared after every end message, so a later cancel needs a fresh query.
                        _endQueried = false;
                        break;
                }

                // Always passed on, so the default handling still answers the query.
                base.WndProc(ref m);
            }
        }
    }
}
