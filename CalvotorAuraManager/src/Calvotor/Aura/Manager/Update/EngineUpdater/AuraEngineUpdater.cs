/*
 * Runs one gated background download of an engine update at a time. UpdateAsync waits until
 * EnableAsync sets the enable event, then asks the update service to download and raises
 * MergeRequested with a merge type derived from the result. The in-flight download is published
 * under a lock as a placeholder task plus a cancellation source, so DisableAsync can cancel it and
 * wait for it to finish. Dispose and DisposeAsync take an async lock, disable, and then dispose
 * the event.
 */
using System;

using System.Diagnostics;

using System.Threading;

using System.Threading.Tasks;
using Nito.AsyncEx;
using Calvotor.Aura.Communicator.Models;
using Calvotor.Aura.Communicator.Services;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Threading;
using Microsoft.Extensions.Logging;
using Void = Foundation.Common.Threading.Void;


namespace Calvotor.Aura.Manager.Update.EngineUpdater
{
    /// <summary>
    /// A class for updating the Aura engine in the background while the Aura engine is running.
    /// </summary>
    class AuraEngineUpdater : IAuraEngineUpdater, IAuraEngineUpdaterSwitch
    {
        /// <summary>
        /// Bounds the wait for enabling and the download together, because the linked source starts
        /// this 90-minute countdown before the wait begins.
        /// </summary>
        private static readonly TimeSpan InstallTimeSpan = TimeSpan.FromMinutes(90);

        private readonly ILogger m_Logger;
        private readonly IUpdateService m_UpdateService;
        /// <summary>
        /// A manual-reset event stays set across waits until DisableAsync resets it, so any later
        /// UpdateAsync passes straight through while enabled.
        /// </summary>
        private readonly ManualResetEvent enableWaitEvent;
        /// <summary>
        /// Guards m_DownloadUpdateTask and m_DownloadCancellationTokenSource, which UpdateAsync and
        /// DisableAsync read and replace from different threads.
        /// </summary>
        private readonly object m_DownloadTaskRoot;
        /// <summary>
        /// Serializes the two dispose paths, so the m_IsDisposed check, the disable and the event
        /// disposal happen once.
        /// </summary>
        private readonly AsyncLock m_BusyLock;

       
        private CancellationTokenSource m_DownloadCancellationTokenSource;
        /// <summary>
        /// Holds a TaskCompletionSource task that UpdateAsync's finally block completes, not the
        /// download itself. Null means no download is in flight.
        /// </summary>
        private Task m_DownloadUpdateTask;
        private bool m_IsDisposed;

        /// <summary>Constructor</summary>
        public AuraEngineUpdater(ILogger<AuraEngineUpdater> logger, IUpdateService updateService)
        {
            enableWaitEvent = new ManualResetEvent(false);
            m_DownloadTaskRoot = new object();
            m_BusyLock = new AsyncLock();

            Check.NotNull(logger, nameof(logger));
            Check.NotNull(updateService, nameof(updateService));

            m_Logger = logger;
            m_UpdateService = updateService;
        }

        /// <inheritdoc />
        public event ValueEventHandler<UpdateMergeType> MergeRequested;

        /// <inheritdoc />
        public void Dispose()
        {
            using (m_BusyLock.Lock())
            {
                if (m_IsDisposed) return;
                m_IsDisposed = true;
                
                // Blocks until DisableAsync has cancelled any running download and its finally
                // block has run, so the event is not disposed while UpdateAsync still waits on it.
                DisableAsync().GetAwaiter().GetResult();
                enableWaitEvent.Dispose();
            }
        }

        /// <inheritdoc />
        public async ValueTask DisposeAsync()
        {
            using (await m_BusyLock.LockAsync().ConfigureAwait(false))
            {
                if (m_IsDisposed) return;
                m_IsDisposed = true;

                await DisableAsync().ConfigureAwait(false);
                enableWaitEvent.Dispose();
            }
        }

        /// <inheritdoc />
        public async Task<bool> UpdateAsync(CancellationToken token)
        {
            // RunContinuationsAsynchronously makes an awaiting DisableAsync resume on the thread
            // pool rather than inline inside TrySetResult in the finally block.
            var cancellationSource = new TaskCompletionSource<Void>(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (m_DownloadTaskRoot)
            {
                // A second concurrent call throws here and leaves the first call's task and source
                // untouched.
                if (m_DownloadUpdateTask != null) throw new InvalidOperationException("A download is already in progress");
                m_DownloadUpdateTask = cancellationSource.Task;
                m_DownloadCancellationTokenSource = new CancellationTokenSource();
            }

            try
            {
                // The linked token cancels on the caller's token, on DisableAsync, or on the
                // timeout set below.
                using var linkedToken = CancellationTokenSource.CreateLinkedTokenSource(token, m_DownloadCancellationTokenSource!.Token);
                // We only want to download this once the updates are ready to be imported
                // so we'll wait until the signal is sent saying they can be imported
                linkedToken.CancelAfter(InstallTimeSpan);
                await enableWaitEvent.WaitOneAsync(linkedToken.Token).ConfigureAwait(false);

                var watch = Stopwatch.StartNew();
                try
                {
                    var response = await m_UpdateService.DownloadUpdateAsync(linkedToken.Token).ConfigureAwait(false);
                    switch (response)
                    {
                        case UpdateDownloadStatus.Unmodified:
                            m_Logger.LogInformation("{Method} - No update found", nameof(UpdateAsync));
                            // Returns true only when an update was downloaded. Every other
                            // completed outcome returns false.
                            return false;
                        case UpdateDownloadStatus.Failure:
                            m_Logger.LogError("{Method} - Failed to update", nameof(UpdateAsync));
                            return false;
                        case UpdateDownloadStatus.Downloaded:
                        case UpdateDownloadStatus.PrepackChange:
                        case UpdateDownloadStatus.PackageOutdated:
                            m_Logger.LogInformation("{Method} - Update was downloaded: {Status}", nameof(UpdateAsync), response);
                            // Listeners merge the downloaded update.
                            MergeRequested.SafeEmit(this, GetMergeTypeValue(response));
                            return true;
                        default:
                            throw new NotImplementedException();
                    }
                }
                catch (OperationCanceledException)
                {
                    // Logs only when the cancellation came from DisableAsync or the timeout. The
                    // exception is rethrown in every case.
                    if (!token.IsCancellationRequested)
                    {
                        m_Logger.LogError("{Method} - Unable to import the update. Failed to import after {Time} seconds", nameof(UpdateAsync), watch.Elapsed);
                    }

                    throw;
                }
            }
            finally
            {
                // Completes the placeholder first so a waiting DisableAsync returns. The fields
                // are then cleared so a new UpdateAsync can start. This runs on success, failure
                // and cancellation alike.
                cancellationSource.TrySetResult(new Void());
                lock (m_DownloadTaskRoot)
                {
                    m_DownloadUpdateTask = null;
                    m_DownloadCancellationTokenSource!.Dispose();
                    m_DownloadCancellationTokenSource = null;
                }
            }
        }

        /// <inheritdoc cref="IAuraEngineUpdaterSwitch" />
        public Task EnableAsync()
        {
            // Releases a waiting UpdateAsync and lets later calls pass immediately until the next
            // DisableAsync.
            enableWaitEvent.Set();
            return Task.CompletedTask;
        }

        /// <inheritdoc cref="IAuraEngineUpdaterSwitch"/>
        public async Task DisableAsync()
        {
            // Resets before cancelling so that new waits block. The source is cancelled under the
            // lock because UpdateAsync disposes it under the same lock.
            enableWaitEvent.Reset();
            Task downloadTask;
            lock (m_DownloadTaskRoot)
            {
                m_DownloadCancellationTokenSource?.Cancel();
                downloadTask = m_DownloadUpdateTask;
            }

            // If not currently updating
            if (downloadTask is null)
            {
                return;
            }

            // The placeholder only ever receives a result, so this await does not rethrow the
            // download's cancellation or failure.
            await downloadTask.ConfigureAwait(false);
        }

        private static UpdateMergeType GetMergeTypeValue(UpdateDownloadStatus status)
        {
            // For example, PackageOutdated maps to Format. UpdateAsync only passes the three
            // mapped statuses, so the throwing arm is not reached from there.
            return status switch
            {
                UpdateDownloadStatus.PrepackChange => UpdateMergeType.Basic,
                UpdateDownloadStatus.PackageOutdated => UpdateMergeType.Format,
                UpdateDownloadStatus.Downloaded => UpdateMergeType.Standard,
                _ => throw new ArgumentOutOfRangeException(nameof(status), status, null)
            };
        }
    }
}
