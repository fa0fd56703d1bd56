/*
 * Raises EventFired on a fixed five-second schedule from a dedicated worker thread until
 * cancelled. Start launches that thread under a lock; Dispose cancels the shared token source,
 * joins the thread if it was started, then disposes the source. The lock plus the m_Disposed and
 * m_Started flags make a repeated Dispose do nothing and a Start after Dispose throw.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Bcl;
using Foundation.Common;
using Foundation.SystemInstallation.Msi;
using Microsoft.Extensions.Logging;

namespace Foundation.SystemInstallation.Msi
{
    internal class MsiWatcherPollingDriver
        : IMsiWatcherDriver
    {
        #region Private Static Fields

        /// <summary>
        /// Delay between ticks; over one minute of running, that is about twelve EventFired calls.
        /// </summary>
        private static readonly TimeSpan c_PollingPeriod = TimeSpan.FromSeconds (5);

        #endregion

        #region Private Fields

        private readonly ILogger m_Logger;
        private readonly Thread m_WorkerThread;
        /// <summary>
        /// Shared between Dispose, which cancels it, and the worker loop, which reads its token
        /// once.
        /// </summary>
        private readonly CancellationTokenSource m_CancellationTokenSource = new CancellationTokenSource ();
        private readonly object m_Lock = new object ();

        private bool m_Disposed;
        /// <summary>
        /// Set only after Thread.Start succeeds, so Dispose joins only a thread that actually ran.
        /// </summary>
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
        public MsiWatcherPollingDriver (
            [Foundation.Annotations.NotNull] ILogger<MsiWatcherPollingDriver> logger)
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
                // A thread can start only once, so a second Start throws here before m_Started
                // changes.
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
                // Cancelling ends the pending Task.Delay with OperationCanceledException, which
                // breaks the worker loop.
                m_CancellationTokenSource.Cancel ();
                if (m_Started)
                {
                    // customary and appropriate use of Join to wait for thread termination.
                    m_WorkerThread.Join ();
                }
                m_CancellationTokenSource.Dispose ();
            }
        }

        #endregion

        #region Private Methods

        private async void ThreadProc ([CanBeNull] object? o)
        {
            // Read once on the dedicated thread, before the first await, so Join covers it.
            CancellationToken token = m_CancellationTokenSource.Token;
            while (true)
            {
                try
                {
                    await Task
                        .Delay (c_PollingPeriod, token)
                        .ConfigureAwait (false);
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is the only way out of the loop; no event is raised for the
                    // cut-short delay.
                    break;
                }
                // Raised with EventArgs.Empty after each full period, so listeners get a tick with
                // no data.
                EventFired.SafeInvoke (this, EventArgs.Empty);
            }
            m_Logger.LogDebug ("Shutting down polling thread");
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
