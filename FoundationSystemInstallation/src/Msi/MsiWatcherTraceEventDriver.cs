using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Threading;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.SystemInstallation.Msi;
using Microsoft.Diagnostics.Tracing;
using Microsoft.Diagnostics.Tracing.Parsers;
using Microsoft.Diagnostics.Tracing.Parsers.Kernel;
using Microsoft.Diagnostics.Tracing.Session;
using Microsoft.Extensions.Logging;

namespace Foundation.SystemInstallation.Msi
{
    /// <summary>
    /// Raises EventFired each time a process whose image is msiexec.exe exits, seen through a
    /// kernel process trace session.
    /// </summary>
    internal class MsiWatcherTraceEventDriver
        : IMsiWatcherDriver
    {
        #region Private Fields

        // IDisposable classes does not need to be finalizable
        // https://learn.microsoft.com/en-us/archive/msdn-magazine/2012/august/csharp-the-using-statement-is-essential-for-managed-code

        private readonly ILogger m_Logger;
        /// <summary>
        /// Create replaces any existing session with the same name, so only one instance of this
        /// driver can trace at a time.
        /// </summary>
        private readonly TraceEventSession m_TraceEventSession = new TraceEventSession ("msi-event", TraceEventSessionOptions.Create);
        private readonly Thread m_WorkerThread;
        private readonly object m_Lock = new object ();

        private bool m_Disposed;
        private bool m_Started;

        #endregion

        #region IMsiWatcherDriver Events

        public event EventHandler? EventFired;
        public event EventHandler? DriverFailed;

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="logger">
        /// A <see cref="ILogger"/>.
        /// </param>
        public MsiWatcherTraceEventDriver (
            [NotNull] ILogger<MsiWatcherTraceEventDriver> logger)
        {
            Check.NotNull (logger, nameof (logger));
            m_Logger = logger;
            m_WorkerThread = new Thread (ThreadProc);
        }

        #endregion

        #region IMsiWatcherDriver Implementation

        public void Start ()
        {
            lock (m_Lock)
            {
                ThrowIfDisposed ();
                // The kernel provider must be enabled before Source is processed, otherwise no
                // process events arrive.
                try
                {
                    m_TraceEventSession.EnableKernelProvider (KernelTraceEventParser.Keywords.Process, KernelTraceEventParser.Keywords.None);
                }
                catch (DllNotFoundException ex)
                {
                    // No ETW where it runs (ntdll/advapi32 missing, as under Mono): reported as a
                    // failed driver, so the watcher moves to its next one.
                    m_Logger.LogError (ex, "Trace session unavailable - suspending activities");
                    DriverFailed.SafeInvoke (this, EventArgs.Empty);
                    return;
                }
                // The handler is attached before the worker starts so no stop events are missed
                // once Process begins.
                m_TraceEventSession.Source.Kernel.ProcessStop += OnProcessStop;
                m_WorkerThread.Start ();
                m_Started = true;
            }
        }

        public void Dispose ()
        {
            lock (m_Lock)
            {
                if (m_Disposed)
                {
                    return;
                }
                m_Disposed = true;
                // Disposing the session ends the blocking Process call on the worker, which is
                // what lets Join return. Without ETW (advapi32 missing) there is no session to stop.
                try
                {
                    m_TraceEventSession.Dispose ();
                }
                catch (DllNotFoundException)
                {
                }
                if (m_Started)
                {
                    // customary and appropriate use of Join to wait for thread termination.
                    m_WorkerThread.Join ();
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Compares only the image file name, ignoring case, so any msiexec.exe exiting counts,
        /// whatever its path.
        /// </summary>
        private static bool IsMsiExec (ProcessTraceData e)
            => e.ImageFileName.Equals ("msiexec.exe", StringComparison.OrdinalIgnoreCase);

        private void OnProcessStop (ProcessTraceData e)
        {
            if (IsMsiExec (e))
            {
                m_Logger.LogDebug ("[{processid}] has exited - firing event", "msiexec");
                EventFired.SafeInvoke (this, EventArgs.Empty);
            }
        }

        private void ThreadProc ([CanBeNull] object? e)
        {
            try
            {
                // Blocks and dispatches events on this thread until the session stops.
                m_TraceEventSession.Source.Process ();
            }
            catch (COMException ex)
            {
                // this will happen when the session is disabled
                m_Logger.LogError (ex, "Trace session killed - suspending activities");
                // Subscribers learn the trace has stopped and no further EventFired will come from
                // this driver.
                DriverFailed.SafeInvoke (this, EventArgs.Empty);
            }
        }

        private void ThrowIfDisposed ()
        {
            if (m_Disposed)
            {
                throw new ObjectDisposedException (GetType().Name);
            }
        }

        #endregion
    }
}
