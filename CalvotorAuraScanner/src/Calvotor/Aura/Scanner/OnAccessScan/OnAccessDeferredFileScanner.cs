/*
 * Queues files for deferred on-access scanning with online verification on a set of worker threads
 * and reports each outcome through events. ScanFile lets the moderator register the item and hand
 * back the caller's task, then queues the item. HandleItem asks the moderator to start it, runs
 * the proxy scan with that thread's scanner instance, and passes the resulting task to
 * SendResultOnceFinished. That method records the result or error with the moderator and raises
 * FileScanFinished at the end. Scans still running when HandleItem returns are tracked in a
 * TaskPool that is disposed with this scanner.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Calvotor.Aura.Scanner.OnlineScan;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Diagnostics;
using Foundation.Common.Threading;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition;
using Microsoft.Extensions.Logging;

namespace Calvotor.Aura.Scanner.OnAccessScan
{
    internal class OnAccessDeferredFileScanner : OnAccessDeferredHandler<FileScanItem, IOnAccessFileScannerInstance>,
                                                 IOnAccessDeferredFileScanner
    {

        private readonly ILogger               _logger;
        private readonly IOnAccessScanSettings _settings;
        private readonly IFactory<IOnAccessFileScannerInstance> _scannerInstanceFactory;
        private readonly IOnAccessScanModerator                 _scanModerator;
        private readonly IFileOnlineScannerProxy                _fileOnlineScannerProxy;

        /// <summary>
        /// Holds the result-reporting tasks of scans that had not completed by the time HandleItem
        /// returned.
        /// </summary>
        private readonly TaskPool _taskPool;

        public OnAccessDeferredFileScanner(ILogger<OnAccessDeferredFileScanner> logger,
                                           IOnAccessScanSettings settings,
                                           IFactory<IOnAccessFileScannerInstance> scannerInstanceFactory,
                                           IOnAccessScanModerator scanModerator,
                                           IFileOnlineScannerProxy fileOnlineScannerProxy) : base(logger)
        {
            _taskPool = new TaskPool();
            Check.NotNull(logger,                  nameof(logger));
            Check.NotNull(settings,                nameof(settings));
            Check.NotNull(scannerInstanceFactory,  nameof(scannerInstanceFactory));
            Check.NotNull(scanModerator,           nameof(scanModerator));
            Check.NotNull(fileOnlineScannerProxy,  nameof(fileOnlineScannerProxy));

            _logger                         = logger;
            _settings                       = settings;
            _scannerInstanceFactory         = scannerInstanceFactory;
            _scanModerator                  = scanModerator;
            _fileOnlineScannerProxy         = fileOnlineScannerProxy;
        }

        public event EventHandler<FileScanResultEventArgs> FileScanCompleted;

        public event EventHandler<ValueEventArgs<FileScanItem>> FileScanFinished;

        public event EventHandler<ValueEventArgs<FileScanItem>> FileScanCancelled;

        /// <summary>
        /// Read from settings each time the property is read.
        /// </summary>
        protected override int ThreadsCount => _settings.DeferredScanningThreadsCount;

        protected override void DisposeManaged()
        {
            base.DisposeManaged();
            _taskPool.Dispose();
        }

        /// <summary>
        /// Queues nothing and returns false when the moderator refuses the item; the outcome
        /// reaches the caller through scanTask, not through the return value.
        /// </summary>
        public bool ScanFile(FileScanItem file, out Task<FileScanResult> scanTask)
        {
            if (_scanModerator.TryAddDeferred(file, out scanTask))
            {
                AddItem(file);
                return true;
            }
            return false;
        }

        protected override IOnAccessFileScannerInstance CreateThreadParam()
        {
            // Each worker gets its own transient scanner instance, which DestroyThreadParam
            // disposes.
            return _scannerInstanceFactory.CreateTransient();
        }

        protected override void DestroyThreadParam(IOnAccessFileScannerInstance scannerInstance)
        {
            scannerInstance.Dispose();
        }

        protected override void HandleItem(FileScanItem item, IOnAccessFileScannerInstance scannerInstance, CancellationToken token)
        {
            try
            {
                // A refusal here raises only FileScanCancelled, not FileScanFinished, and no scan
                // is run.
                if (!_scanModerator.TryStartDeferred(item))
                {
                    FileScanCancelled?.Invoke(this, ValueEventArgs.Create(item));
                    return;
                }

                Task<FileScanResult> scanTask;
                try
                {
                    // Deferred scans always request High online priority and use the deferred
                    // timeout and the worker's token.
                    scanTask = _fileOnlineScannerProxy.ScanFileAndVerifyOnlineAsync(scannerInstance, item, e => OnlineScanPriority.High, _settings.OnlineDeferredScanTimeout, token);
                }
                catch (Exception e)
                {
                    // SendResultOnceFinished will not run for this item, so the moderator entry is
                    // closed and FileScanFinished is raised here before the rethrow.
                    _scanModerator.EndDeferred(item, e);
                    FileScanFinished?.Invoke(this, ValueEventArgs.Create(item));
                    throw;
                }

                // A task that has already completed is reported inline on the worker thread, while
                // a pending one is handed to the pool so the worker can move on.
                if (!scanTask.IsCompleted)
                    _taskPool.AddTask(SendResultOnceFinished(item, scanTask));
                else
                    SendResultOnceFinished(item, scanTask).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                // Errors are logged and reported here rather than passed on to the calling worker
                // loop.
                _logger.LogError(e, "failed to queue file for online deferred scan");
                Foundation.Common.Diagnostics.ExceptionPolicy.ReportException(e);
            }
        }

        private async Task SendResultOnceFinished(FileScanItem item, Task<FileScanResult> scanTask)
        {
            try
            {
                try
                {
                    // ConfigureAwait(false) lets the continuation run without returning to a
                    // captured context.
                    FileScanResult scanResult = await scanTask.ConfigureAwait(false);
                    _scanModerator.EndDeferred(item, scanResult);

                    // Subscribers are notified only after the moderator has recorded the result.
                    FileScanCompleted.SafeInvoke(this, new FileScanResultEventArgs(item, scanResult));
                }
                catch (Exception e)
                {
                    // Covers both a faulted or cancelled scan and an exception thrown by a
                    // FileScanCompleted handler, then rethrows so the outer catch logs it.
                    _scanModerator.EndDeferred(item, e);
                    throw;
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "failed to get deferred online file scan result");
                Foundation.Common.Diagnostics.ExceptionPolicy.ReportException(e);
            }
            finally
            {
                // Raised whether the scan succeeded or failed.
                FileScanFinished?.Invoke(this, ValueEventArgs.Create(item));
            }
        }
    }
}
