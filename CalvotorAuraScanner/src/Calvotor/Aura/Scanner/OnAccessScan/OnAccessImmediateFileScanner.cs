/*
 * Runs on-access file scans synchronously on the calling thread, with a moderator deciding whether
 * this call scans the file itself or waits on a scan of it already under way. Each calling thread
 * reuses its own scanner instance, cached by managed thread id, and scans go through an
 * online-verifying proxy with a timeout from settings. A lock-guarded count of in-flight scans
 * drives a manual-reset event, so Dispose can cancel running scans, wait for them to drain, and
 * only then dispose the cached instances.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using Calvotor.Aura.Scanner.OnlineScan;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition;
namespace Calvotor.Aura.Scanner.OnAccessScan
{
    internal class OnAccessImmediateFileScanner : IOnAccessImmediateFileScanner, IDisposable
    {
        private readonly IFactory<IOnAccessFileScannerInstance> scannerInstanceFactory;

        private readonly IOnAccessScanModerator scanModerator;

        private readonly IOnAccessScanSettings settings;

        private readonly IFileOnlineScannerProxy fileOnlineScannerProxy;

        private readonly object locker;

        private readonly object disposeLocker;

        /// <summary>
        /// Set while no scan is in flight: it starts set because nothing runs at construction, the
        /// first scan resets it, and the last to finish sets it again.
        /// </summary>
        private readonly ManualResetEventSlim isDisposedEvent;

        private readonly CancellationTokenSource disposeCancellation;

        /// <summary>
        /// Entries are never removed, so there is one instance for each thread that has scanned,
        /// and all of them are disposed together.
        /// </summary>
        private readonly ConcurrentDictionary<int, IOnAccessFileScannerInstance> scanners;

        private int scansCount;

        private bool isDisposed;

        public event EventHandler<ValueEventArgs<FileScanItem>> ScanningFile;

        public event EventHandler<ValueEventArgs<FileScanItem>> ScannedFile;

        public OnAccessImmediateFileScanner(IFactory<IOnAccessFileScannerInstance> scannerInstanceFactory, IOnAccessScanModerator scanModerator, IOnAccessScanSettings settings, IFileOnlineScannerProxy fileOnlineScannerProxy)
        {
            locker = new object();
            disposeLocker = new object();
            isDisposedEvent = new ManualResetEventSlim(initialState: true);
            disposeCancellation = new CancellationTokenSource();
            scanners = new ConcurrentDictionary<int, IOnAccessFileScannerInstance>();
            Check.NotNull(scannerInstanceFactory, "scannerInstanceFactory");
            Check.NotNull(scanModerator, "scanModerator");
            Check.NotNull(settings, "settings");
            Check.NotNull(fileOnlineScannerProxy, "fileOnlineScannerProxy");
            this.scannerInstanceFactory = scannerInstanceFactory;
            this.scanModerator = scanModerator;
            this.settings = settings;
            this.fileOnlineScannerProxy = fileOnlineScannerProxy;
        }

        public void Dispose()
        {
            // Setting the flag under locker makes later ScanFile calls throw, while scans already
            // counted run on until the cancelled token ends them and Wait returns.
            lock (disposeLocker)
            {
                lock (locker)
                {
                    if (isDisposed)
                    {
                        return;
                    }
                    isDisposed = true;
                }
                disposeCancellation.Cancel();
                isDisposedEvent.Wait();
                isDisposedEvent.Dispose();
                disposeCancellation.Dispose();
                foreach (IOnAccessFileScannerInstance value in scanners.Values)
                {
                    value.Dispose();
                }
            }
        }

        public FileScanResult ScanFile(FileScanItem file)
        {
            lock (locker)
            {
                CheckDisposed();
                // Incrementing under the same lock as the disposed check means Dispose cannot see
                // zero scans between the check and the count; going from 0 to 1 resets the event.
                int num = ++scansCount;
                if (num == 1)
                {
                    isDisposedEvent.Reset();
                }
            }
            try
            {
                ScanningFile?.Invoke(this, ValueEventArgs.Create(file));
                // When granted, this call must report its outcome through EndImmediate, with
                // either the result or the exception; otherwise it blocks on the end event of the
                // scan already running.
                if (scanModerator.TryStartImmediate(file, out var immediateScanningEndEvent))
                {
                    FileScanResult fileScanResult;
                    try
                    {
                        IOnAccessFileScannerInstance scanner = scanners.GetOrAdd(Environment.CurrentManagedThreadId, (int e) => scannerInstanceFactory.CreateTransient());
                        // Blocks on the async proxy; every online verdict is requested at Realtime
                        // priority, and the dispose token can abort the wait.
                        fileScanResult = fileOnlineScannerProxy.ScanFileAndVerifyOnlineAsync(scanner, file, (ThreatDetectedEventArgs e) => OnlineScanPriority.Realtime, settings.OnlineImmediateScanTimeout, disposeCancellation.Token).GetAwaiter().GetResult();
                    }
                    catch (Exception exception)
                    {
                        scanModerator.EndImmediate(file, exception);
                        throw;
                    }
                    scanModerator.EndImmediate(file, fileScanResult);
                    return fileScanResult;
                }
                return immediateScanningEndEvent.GetAwaiter().GetResult();
            }
            finally
            {
                // Runs on every path, including thrown and waited results, so the count stays
                // balanced and the last scan to finish releases Dispose's wait.
                ScannedFile?.Invoke(this, ValueEventArgs.Create(file));
                lock (locker)
                {
                    int num = --scansCount;
                    if (num == 0)
                    {
                        isDisposedEvent.Set();
                    }
                }
            }
        }

        private void CheckDisposed()
        {
            if (isDisposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
        }
    }
}
