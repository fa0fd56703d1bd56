/*
 * A background work queue: subclasses add items through AddItem, and a fixed pool of dedicated
 * threads started by Initialize takes them from one shared blocking collection. Each item goes to
 * HandleItem along with that thread's own parameter from CreateThreadParam. Each worker has its
 * own cancellation source. Disposal closes the queue, cancels and joins every worker, and then
 * destroys their parameters. With debug logging on, each handled item asks for a delayed
 * queue-size report, which is logged only when the count has changed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Diagnostics;
using Foundation.Common.Threading;
using Foundation.Composition;
using Microsoft.Extensions.Logging;

namespace Calvotor.Aura.Scanner.OnAccessScan
{
    internal abstract class OnAccessDeferredHandler<TItem, TThreadParam> : IInitializable, IDisposable
    {
        private static readonly TimeSpan QueueSizeReportInterval = TimeSpan.FromSeconds(1d);

        private readonly ILogger _logger;
        /// <summary>
        /// Each entry holds what shutdown needs: the thread to join, the parameter to destroy and
        /// the source to cancel and dispose.
        /// </summary>
        private readonly List<(int Index, Thread Thread, TThreadParam Param, CancellationTokenSource Cancellation)> _workers =
            new List<(int Index, Thread Thread, TThreadParam Param, CancellationTokenSource Cancellation)>();
        private readonly BlockingCollection<TItem> _items = new BlockingCollection<TItem>();
        private readonly object _syncRoot = new object();
        private readonly TaskRunner _queueSizeReporter;
        private bool _initialized;
        private bool _disposed;
        /// <summary>
        /// Lets ReportQueueSizeAsync skip repeated counts; it starts at 0, so an empty queue is not
        /// logged until the queue first grows.
        /// </summary>
        private int _lastReportedQueueSize;

        protected abstract int ThreadsCount { get; }

        protected abstract TThreadParam CreateThreadParam();

        protected abstract void DestroyThreadParam(TThreadParam param);

        protected abstract void HandleItem(TItem item, TThreadParam threadParam, CancellationToken token);

        protected OnAccessDeferredHandler(ILogger<OnAccessDeferredHandler<TItem, TThreadParam>> logger)
        {
            Check.NotNull(logger, nameof(logger));
            _logger = logger;
            _queueSizeReporter = new TaskRunner(ReportQueueSizeAsync);
        }

        public void Initialize()
        {
            lock (_syncRoot)
            {
                // The lock keeps Initialize and Dispose from running at once; a second Initialize
                // throws instead of starting more threads.
                if (_initialized)
                {
                    throw new InvalidOperationException("The handler is already initialized.");
                }

                // Read once; zero or negative throws before any thread or parameter is created.
                int threadsCount = ThreadsCount;
                if (threadsCount <= 0)
                {
                    throw new InvalidOperationException(string.Format("Invalid threads count: {0}", threadsCount));
                }

                _logger.LogInformation("Starting {ThreadsCount} deferred handler threads", threadsCount);
                for (int index = 0; index < threadsCount; index++)
                {
                    var cancellation = new CancellationTokenSource();
                    var thread = new Thread(WorkerThread);
                    TThreadParam param = CreateThreadParam();
                    _workers.Add((index, thread, param, cancellation));
                    // The thread start delegate takes a single object, so the index, parameter and
                    // token travel together as a WorkerContext.
                    thread.Start(new WorkerContext(index, param, cancellation.Token));
                }

                _initialized = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            lock (_syncRoot)
            {
                if (_disposed)
                {
                    return;
                }

                _disposed = true;
                if (disposing)
                {
                    DisposeManaged();
                }
            }
        }

        protected virtual void DisposeManaged()
        {
            // Order matters: CompleteAdding lets idle workers' TryTake return false, Cancel
            // interrupts waiting or running work, and only after all joins are parameters
            // destroyed and the collection disposed.
            _items.CompleteAdding();
            _workers.ForEach(worker => worker.Cancellation.Cancel());
            _workers.ForEach(StopWorker);
            _queueSizeReporter.Dispose();
            _items.Dispose();
        }

        protected void AddItem(TItem item)
        {
            // Throws once disposal has called CompleteAdding on the collection.
            _items.Add(item);
        }

        private void WorkerThread(object state)
        {
            var context = (WorkerContext)state;
            _logger.LogTrace("Deferred handler thread {Index} started (managed thread {ThreadId})", context.Index, Environment.CurrentManagedThreadId);
            try
            {
                // A timeout of -1 waits without limit. The loop ends when adding is complete and
                // the queue is empty, or on cancellation, whose exception is treated as a normal
                // stop.
                while (_items.TryTake(out TItem item, -1, context.CancellationToken))
                {
                    HandleItem(item, context.Param, context.CancellationToken);
                    ReportQueueSize();
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                // Any other exception ends only this worker; the other threads go on taking items.
                _logger.LogError(ex, "Deferred handler thread failed");
                ExceptionPolicy.ReportException(ex);
            }
            finally
            {
                _logger.LogInformation("Deferred handler thread {Index} stopped", context.Index);
            }
        }

        private void ReportQueueSize()
        {
            // Checked first, so no report is started when debug output would be dropped.
            if (_logger.IsEnabled(LogLevel.Debug))
            {
                _queueSizeReporter.Run();
            }
        }

        private async Task ReportQueueSizeAsync()
        {
            await Task.Delay(QueueSizeReportInterval).ConfigureAwait(false);
            // Read after the one-second delay, so the logged count is the queue size at that point
            // rather than when the item finished.
            int queueSize = _items.Count;
            if (_lastReportedQueueSize != queueSize)
            {
                _lastReportedQueueSize = queueSize;
                _logger.LogDebug("Deferred handler queue size: {QueueSize}", queueSize);
            }
        }

        private void StopWorker((int Index, Thread Thread, TThreadParam Param, CancellationTokenSource Cancellation) worker)
        {
            // Join comes first because the thread may use its token and parameter until it exits.
            worker.Thread.Join();
            worker.Cancellation.Dispose();
            DestroyThreadParam(worker.Param);
        }

        private record WorkerContext(int Index, TThreadParam Param, CancellationToken CancellationToken);
    }
}
