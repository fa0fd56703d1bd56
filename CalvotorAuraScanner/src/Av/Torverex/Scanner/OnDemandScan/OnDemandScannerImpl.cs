/*
 * Runs an on-demand scan on a fixed set of dedicated worker threads that start as soon as the
 * object is constructed. Each worker takes file names, first from a queue of files to re-scan and
 * then from the shared items collection. It scans each file through the online-verifying proxy and
 * hands results to the result handler and the FileScanned and ThreatDetected events. Pause blocks
 * workers on a reset event and cancels in-flight scans through a replaceable linked token.
 * WaitForCompleteAsync starts one Cleanup run that joins the workers and turns collected
 * exceptions and the cancel flag into the state of one shared completion task.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.IO.Abstractions;
using Calvotor.Abstractions;
using Calvotor.Abstractions.Scanner;
using Calvotor.Aura.Communicator.Communication.Models;
using Calvotor.Aura.Scanner.OnlineScan;
using Calvotor.Scanner.OnDemandScan;
using Calvotor.Scanner.OnDemandScan.CatalogCollection;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Diagnostics;
using Foundation.Common.Processor;
using Foundation.Common.Threading;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition;
using Microsoft.Extensions.Logging;
using Void = Foundation.Common.Threading.Void;

namespace Calvotor.Aura.Scanner.OnDemandScan;

internal sealed class OnDemandScannerImpl
    : Calvotor.Scanner.OnDemandScan.IOnDemandScanner, Calvotor.Abstractions.Scanner.IScannerEventsSource, IDisposable
{
    private readonly IOnDemandScannerParameters _parameters;

    private readonly IScanner _scan;

    private readonly IReadOnlyCollection<Thread> _workerThreads;

    private readonly IFileSystem _fileSystem;

    private readonly IThreadAffinityManager _threadAffinityManager;

    private readonly IFactory<IOnDemandFileScannerInstance> _scannerInstanceFactory;

    private readonly ILogger<OnDemandScannerImpl> _logger;

    private readonly IOnDemandScanResultHandler _scanResultHandler;

    private readonly IOnDemandSettings _onDemandSettings;

    private readonly IOnlineScanner _onlineScanner;

    private readonly IFileOnlineScannerProxy _fileOnlineScanner;

    /// <summary>
    /// Names of files a worker has taken but not yet finished; guarded by locking on the list
    /// itself, because workers and pool tasks touch it concurrently.
    /// </summary>
    private readonly List<string> _runningItems = new List<string>();

    /// <summary>
    /// Files whose scan failed while paused; TryTakeFile drains this before the items collection,
    /// so these files are scanned again first after Resume.
    /// </summary>
    private readonly ConcurrentQueue<string> _repeatScan = new ConcurrentQueue<string>();

    /// <summary>
    /// Collects failures from result handling and Cleanup; Cleanup reads it after CompleteAdding to
    /// decide how the completion task ends.
    /// </summary>
    private readonly BlockingCollection<Exception> _exceptions = new BlockingCollection<Exception>();

    /// <summary>
    /// Continuations run asynchronously so that awaiters of the completion task do not run inline
    /// on the thread that completes it in Cleanup.
    /// </summary>
    private readonly TaskCompletionSource<Void> _completionTask = new TaskCompletionSource<Void>(TaskCreationOptions.RunContinuationsAsynchronously);

    private readonly CancellationTokenSource _externalCancellationTokenSource = new CancellationTokenSource();

    /// <summary>
    /// Starts signaled, meaning not paused; Pause resets it so workers block in TryTakeFile, and
    /// Resume or CancelAsync sets it again.
    /// </summary>
    private readonly ManualResetEvent _manualResetEvent = new ManualResetEvent(true);

    private readonly object _completionTaskLock = new object();

    /// <summary>
    /// Holds linked token sources replaced by Resume, so they are disposed only when the scanner is
    /// disposed.
    /// </summary>
    private readonly DisposableBag _disposableBag = new DisposableBag(1);

    private readonly TaskPool _taskPool = new TaskPool();

    private readonly object _disposeLock = new object();

    private readonly ScannerContext _scannerContext;

    private volatile bool _isCancelled;

    /// <summary>
    /// Set under _completionTaskLock so Cleanup is started at most once, however many callers wait.
    /// </summary>
    private bool _cleanupStarted;

    private bool _disposed;

    private volatile bool _isPaused;

    private int _workerThreadsCount;

    private int _threadIndex;

    private int _runningThreadsCount;

    /// <summary>
    /// Volatile because Resume swaps in a new source while worker threads read the current token
    /// for each new scan.
    /// </summary>
    private volatile CancellationTokenSource _linkedTokenSource;

    private readonly IOnDemandScannerItemsCollection _scanItemsCollection;

    public OnDemandScannerImpl(
        IOnDemandScannerParameters parameters,
        IScannerFactory scannerFactory,
        IFileSystem fileSystem,
        IThreadAffinityManager threadAffinityManager,
        IOnDemandScannerItemsCollection scanItemsEnumerator,
        IFactory<IOnDemandFileScannerInstance> scannerInstanceFactory,
        ILogger<OnDemandScannerImpl> logger,
        IOnDemandScanResultHandler scanResultHandler,
        IOnDemandSettings onDemandSettings,
        IOnlineScanner onlineScanner,
        IFileOnlineScannerProxy fileOnlineScannerProxy)
    {
        Check.NotNull(parameters, nameof(parameters));
        Check.NotNull(scannerFactory, nameof(scannerFactory));
        Check.NotNull(fileSystem, nameof(fileSystem));
        Check.NotNull(threadAffinityManager, nameof(threadAffinityManager));
        Check.NotNull(scanItemsEnumerator, nameof(scanItemsEnumerator));
        Check.NotNull(scannerInstanceFactory, nameof(scannerInstanceFactory));
        Check.NotNull(logger, nameof(logger));
        Check.NotNull(scanResultHandler, nameof(scanResultHandler));
        Check.NotNull(onDemandSettings, nameof(onDemandSettings));
        Check.NotNull(onlineScanner, nameof(onlineScanner));
        Check.NotNull(fileOnlineScannerProxy, nameof(fileOnlineScannerProxy));
        _parameters = parameters;
        // The scan is created with this instance as its event source; its Id and the threat
        // callback form the context passed to the result handler.
        _scan = scannerFactory.CreateScan(Calvotor.Abstractions.Scanner.ScannerType.OnDemand, this);
        _scannerContext = new ScannerContext(_scan.Id, OnThreatDetected);
        _fileSystem = fileSystem;
        _threadAffinityManager = threadAffinityManager;
        _scannerInstanceFactory = scannerInstanceFactory;
        _logger = logger;
        _scanResultHandler = scanResultHandler;
        _onDemandSettings = onDemandSettings;
        _onlineScanner = onlineScanner;
        _fileOnlineScanner = fileOnlineScannerProxy;
        _scanItemsCollection = scanItemsEnumerator;
        // Per-run cancellation for in-flight scans: Pause cancels it alone, while cancelling the
        // external source also cancels every source linked to it.
        _linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(_externalCancellationTokenSource.Token);
        // Starts the threads last, after every field the workers read has been assigned.
        _workerThreads = CreateWorkerThreads();
    }

    public event EventHandler<FileScanningChangedEventArgs> FileScanningChanged;

    public event EventHandler<FileScanEventArgs> FileScanned;

    public event EventHandler<Calvotor.Abstractions.Scanner.ThreatDetectedEventArgs> ThreatDetected;

    public IOnDemandScannerItemsCollection ScanItemsCollection
    {
        get
        {
            return _scanItemsCollection;
        }
    }

    public bool IsPaused
    {
        get
        {
            return _isPaused;
        }
    }

    public bool IsCancelled
    {
        get
        {
            return _isCancelled;
        }
    }

    /// <summary>
    /// Only the first call changes state; every call then waits for completion. The
    /// OperationCanceledException that Cleanup produces for a cancelled scan with no errors is
    /// swallowed, so a clean cancel returns normally.
    /// </summary>
    public async Task CancelAsync()
    {
        _logger.LogTrace("Cancelling on-demand scan.");
        if (!_isCancelled)
        {
            _isCancelled = true;
            _externalCancellationTokenSource.Cancel();
            // Clearing pause and signaling the event wakes workers blocked in TryTakeFile, so they
            // reach the cancellation check and exit.
            _isPaused = false;
            _manualResetEvent.Set();
            CancelLinkedCancellationTokenSource();
        }
        try
        {
            await WaitForCompleteAsync().ConfigureAwait(continueOnCapturedContext: false);
        }
        catch (OperationCanceledException)
        {
        }
    }

    /// <summary>
    /// The first caller schedules Cleanup on the thread pool; all callers await the same task,
    /// which rethrows collected errors or reports cancellation.
    /// </summary>
    public async Task WaitForCompleteAsync()
    {
        _logger.LogTrace("Waiting for on-demand scan to complete.");
        bool canRun = false;
        lock (_completionTaskLock)
        {
            if (!_cleanupStarted)
            {
                _cleanupStarted = true;
                canRun = true;
            }
        }
        if (canRun)
        {
            Task.Run(Cleanup);
        }
        await _completionTask.Task.ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// Throws if disposed, completed or already paused. Cancelling the linked token aborts scans in
    /// progress; their non-successful results are queued for a repeat scan by ProcessPauseState.
    /// </summary>
    public void Pause()
    {
        _logger.LogTrace("Pausing on-demand scan.");
        MarkDisposed();
        MarkNotCompleted();
        MarkNotPaused();
        _manualResetEvent.Reset();
        _isPaused = true;
        CancelLinkedCancellationTokenSource();
    }

    /// <summary>
    /// Requires a paused, undisposed, unfinished scan. A fresh linked source is created before the
    /// event is set, so resumed workers never start a scan with the cancelled token.
    /// </summary>
    public void Resume()
    {
        _logger.LogTrace("Resuming on-demand scan.");
        MarkDisposed();
        MarkNotCompleted();
        MarkPaused();
        CreateLinkedCancellationTokenSource();
        _isPaused = false;
        _manualResetEvent.Set();
    }

    /// <summary>
    /// Idempotent under _disposeLock. An unfinished scan is cancelled and waited for synchronously
    /// first, so workers have stopped using the token sources and the event before they are
    /// disposed.
    /// </summary>
    public void Dispose()
    {
        lock (_disposeLock)
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            if (!_completionTask.Task.IsCompleted)
            {
                try
                {
                    CancelAsync().GetAwaiter().GetResult();
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception obj)
                {
                    _logger.LogError(obj, "Failed to complete {Task} using {Method}.", nameof(_completionTask), nameof(CancelAsync));
                }
            }
            _exceptions.Dispose();
            ScanItemsCollection.Dispose();
            _externalCancellationTokenSource.Dispose();
            _linkedTokenSource.Dispose();
            _manualResetEvent.Dispose();
            _scan.Dispose();
            _disposableBag.Dispose();
            _taskPool.Dispose();
        }
    }

    /// <summary>
    /// Reads the worker count from the parameters and rejects zero or negative values; for example,
    /// 4 yields four lowest-priority threads that number themselves 1 to 4 as they start.
    /// </summary>
    private IReadOnlyCollection<Thread> CreateWorkerThreads()
    {
        _workerThreadsCount = _parameters.WorkerThreads;
        if (_workerThreadsCount <= 0)
        {
            throw new ArgumentOutOfRangeException("WorkerThreads", "The number of worker threads must be positive.");
        }
        List<Thread> list = new List<Thread>(_workerThreadsCount);
        _logger.LogInformation("Starting {WorkerThreads} worker threads.", _workerThreadsCount);
        for (int num = 0; num < _workerThreadsCount; num++)
        {
            Thread thread = new Thread(WorkerTaskFunc)
            {
                Priority = ThreadPriority.Lowest
            };
            thread.Start();
            list.Add(thread);
        }
        return list;
    }

    /// <summary>
    /// Worker loop: runs on an efficiency-class affinity with its own transient scanner instance
    /// and ends when TryTakeFile returns false or cancellation is thrown.
    /// </summary>
    private void WorkerTaskFunc()
    {
        _logger.LogTrace("Worker thread starting.");
        using (IThreadAffinity threadAffinity = _threadAffinityManager.SetCurrentThreadAffinity(EfficiencyClass.Efficiency))
        {
            if (threadAffinity.IsEnabled)
            {
                _logger.LogTrace("{Method}: affinity mask {AffinityMask}, managed thread {ManagedThreadId}, native thread {NativeThreadId}.", "DoWorkAsync", threadAffinity.AffinityMask, threadAffinity.ManagedThreadId, threadAffinity.NativeThreadId);
            }
            else
            {
                _logger.LogTrace("{Method}: thread affinity is not enabled.", "DoWorkAsync");
            }
            // Interlocked increment gives each worker a distinct 1-based index used only in log
            // messages.
            int threadIndex = Interlocked.Increment(ref _threadIndex);
            Interlocked.Increment(ref _runningThreadsCount);
            using IOnDemandFileScannerInstance onDemandFileScannerInstance = _scannerInstanceFactory.CreateTransient();
            _logger.LogInformation("{Method}: worker {ThreadIndex} of {WorkerThreads} started.", "DoWorkAsync", threadIndex, _workerThreadsCount);
            try
            {
                while (TryTakeFile(out string scanFileName, _externalCancellationTokenSource.Token))
                {
                    ScanResultStorage scanResultStorage = new ScanResultStorage();
                    lock (_runningItems)
                    {
                        _runningItems.Add(scanFileName);
                    }
                    FileScanningChanged.SafeInvoke(this, new FileScanningChangedEventArgs(scanFileName));
                    // File length and attributes are read only for trace logging; any failure to
                    // read them leaves both null in the message.
                    if (_logger.IsEnabled(LogLevel.Trace))
                    {
                        long? num2 = null;
                        FileAttributes? fileAttributes = null;
                        try
                        {
                            IFileInfo fileInfo = _fileSystem.FileInfo.FromFileName(scanFileName);
                            num2 = fileInfo.Length;
                            fileAttributes = fileInfo.Attributes;
                        }
                        catch
                        {
                        }
                        _logger.LogTrace("{Method}: worker {ThreadIndex} of {WorkerThreads} scans {FileName} (length {Length}, attributes {Attributes}).", "DoWorkAsync", threadIndex, _workerThreadsCount, scanFileName, num2, fileAttributes);
                    }
                    // Files whose scope is cancellable get high online-scan priority and all
                    // others normal; the timeout comes from the on-demand settings and the token
                    // is the current linked one.
                    Task<FileScanResult> scanFileAndVerifyOnlineTask = _fileOnlineScanner.ScanFileAndVerifyOnlineAsync(onDemandFileScannerInstance, new FileScanItem(scanFileName, ScannerCallType.ScheduledOnDemand), p => p.IsScopeCancellable ? OnlineScanPriority.High : OnlineScanPriority.Normal, _onDemandSettings.OnlineScanTimeout, _linkedTokenSource.Token);
                    // A task that has already completed is handled inline on the worker thread;
                    // otherwise handling goes to the task pool, so the worker can take the next
                    // file without waiting.
                    if (scanFileAndVerifyOnlineTask.IsCompleted)
                    {
                        HandleScanResultAsync(scanResultStorage).GetAwaiter().GetResult();
                    }
                    else
                    {
                        _taskPool.AddTask(HandleScanResultAsync(scanResultStorage));
                    }

                    // Local function capturing this iteration's file name and scan task, so each
                    // pool task handles its own file.
                    async Task HandleScanResultAsync(ScanResultStorage storage)
                    {
                        FileScanResult scanResult = await scanFileAndVerifyOnlineTask.ConfigureAwait(continueOnCapturedContext: false);
                        ProcessPauseState(scanResult);
                        ApplyScanResult(scanResult, storage);
                        // A file queued for a repeat scan stays in the running items and is not
                        // marked completed, so no FileScanned event or result handling happens for
                        // the interrupted attempt.
                        if (!RepeatScanNeeded(scanFileName))
                        {
                            storage.MarkCompleted();
                            lock (_runningItems)
                            {
                                _runningItems.Remove(scanFileName);
                            }
                        }
                        // Results are published only when the file is completed and file info was
                        // stored; errors here are recorded and surface through the completion task
                        // rather than stopping the worker.
                        if (storage.CanBuild)
                        {
                            try
                            {
                                FileScanned.SafeInvoke(this, new FileScanEventArgs(storage.FileInfo));
                                await _scanResultHandler.HandleFileScanResultAsync(_scannerContext, scanResult).ConfigureAwait(continueOnCapturedContext: false);
                            }
                            catch (Exception ex)
                            {
                                _logger.LogError("{Method}: worker {ThreadIndex} of {WorkerThreads} failed to handle the scan result.", "DoWorkAsync", threadIndex, _workerThreadsCount);
                                AddException(ex);
                            }
                        }

                        // While paused, a non-successful result is treated as interrupted and
                        // queued once for a re-scan; any other result stores its file info so the
                        // result can later be built.
                        void ProcessPauseState(FileScanResult result)
                        {
                            if (_isPaused && result.ScanResult != ScanFileResult.Success)
                            {
                                if (!RepeatScanNeeded(scanFileName))
                                {
                                    _repeatScan.Enqueue(scanFileName);
                                }
                            }
                            else
                            {
                                storage.SetFileInfo(result.FileInfo);
                            }
                        }
                    }
                }
                // When the loop ends, reports the last still-running file, or null if none, as the
                // current file.
                lock (_runningItems)
                {
                    FileScanningChanged.SafeInvoke(this, new FileScanningChangedEventArgs(_runningItems.LastOrDefault()));
                }
            }
            catch (OperationCanceledException)
            {
                _logger.LogInformation("{Method}: worker {ThreadIndex} of {WorkerThreads} cancelled.", "DoWorkAsync", threadIndex, _workerThreadsCount);
            }
            catch (Exception ex2)
            {
                _logger.LogError(ex2, "{Method}: worker {ThreadIndex} of {WorkerThreads} failed.", nameof(WorkerTaskFunc), threadIndex, _workerThreadsCount);
                ExceptionPolicy.ReportException(ex2);
                throw;
            }
            _logger.LogInformation("{Method}: worker {ThreadIndex} of {WorkerThreads} finished, {RunningThreads} still running.", "DoWorkAsync", threadIndex, _workerThreadsCount, Interlocked.Decrement(ref _runningThreadsCount));
        }
    }

    /// <summary>
    /// Throws ObjectDisposedException when Dispose has already run; used as the first guard of
    /// Pause and Resume.
    /// </summary>
    private void MarkDisposed()
    {
        if (_disposed)
        {
            throw new ObjectDisposedException(nameof(OnDemandScannerImpl));
        }
    }

    private void MarkNotCompleted()
    {
        if (_completionTask.Task.IsCompleted)
        {
            throw new InvalidOperationException("The scan is already completed.");
        }
    }

    private void MarkNotPaused()
    {
        if (_isPaused)
        {
            throw new InvalidOperationException("The scan is already paused.");
        }
    }

    private void MarkPaused()
    {
        if (!_isPaused)
        {
            throw new InvalidOperationException("The scan is not paused.");
        }
    }

    /// <summary>
    /// The replaced source is kept in the disposable bag rather than disposed at once, since scans
    /// started earlier may still hold its token.
    /// </summary>
    private void CreateLinkedCancellationTokenSource()
    {
        CancellationTokenSource linkedTokenSource = _linkedTokenSource;
        _linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(_externalCancellationTokenSource.Token);
        _disposableBag.Add(linkedTokenSource);
    }

    private void CancelLinkedCancellationTokenSource()
    {
        _linkedTokenSource.Cancel();
    }

    private void AddException(Exception ex)
    {
        _exceptions.TryAdd(ex);
    }

    /// <summary>
    /// Blocks while paused, then throws if cancelled. Re-scan entries take precedence; otherwise it
    /// defers to the items collection with -1 as the timeout argument, whose false result ends the
    /// worker loop.
    /// </summary>
    private bool TryTakeFile(out string filename, CancellationToken cancellationToken)
    {
        _manualResetEvent.WaitOne();
        cancellationToken.ThrowIfCancellationRequested();
        if (_repeatScan.TryDequeue(out filename))
        {
            return true;
        }
        return ScanItemsCollection.TryTakeFile(out filename, -1, cancellationToken);
    }

    /// <summary>
    /// Linear search of the concurrent queue; a file counts as needing a repeat only while it is
    /// still queued.
    /// </summary>
    private bool RepeatScanNeeded(string filename)
    {
        return _repeatScan.Contains(filename);
    }

    private void OnThreatDetected(Guid id, AvFileInfo fileInfo, IReadOnlyCollection<AvMalwareInfo> malwares)
    {
        ThreatDetected.SafeInvoke(this, new Calvotor.Abstractions.Scanner.ThreatDetectedEventArgs(id, fileInfo, malwares));
    }

    /// <summary>
    /// Waits for every worker thread, flushes the online scanner and disposes the task pool before
    /// deciding the outcome; a failure in these steps becomes one of the collected exceptions.
    /// </summary>
    private void Cleanup()
    {
        try
        {
            foreach (Thread item in _workerThreads)
            {
                item.Join();
            }
            _onlineScanner.Flush();
            _taskPool.Dispose();
            _logger.LogTrace("{Method}: {Step} completed.", nameof(CancelAsync), nameof(Cleanup));
        }
        catch (Exception exception)
        {
            _logger.LogError("{Method}: {Step} failed.", nameof(CancelAsync), nameof(Cleanup));
            AddException(exception);
        }
        // Outcome rules: no exceptions completes the task, or cancels it if CancelAsync ran;
        // exactly one exception is set directly; two or more are wrapped in one
        // AggregateException.
        _exceptions.CompleteAdding();
        switch (_exceptions.Count)
        {
        case 0:
            if (!_isCancelled)
            {
                _completionTask.TrySetResult(default(Void));
            }
            else if (_isCancelled)
            {
                _completionTask.TrySetCanceled();
            }
            break;
        case 1:
            _completionTask.TrySetException(_exceptions.Take());
            break;
        default:
            _completionTask.TrySetException(new AggregateException(_exceptions.ToArray()));
            break;
        }
    }

    /// <summary>
    /// Copies every malware entry of the result into the per-file storage.
    /// </summary>
    private static void ApplyScanResult(FileScanResult scanResult, ScanResultStorage storage)
    {
        foreach (AvMalwareInfo malware in scanResult.Malwares)
        {
            storage.AddMalwareInfo(malware);
        }
    }

    /// <summary>
    /// Per-file accumulator: CanBuild becomes true only after MarkCompleted and SetFileInfo have
    /// both been called, for example false for a file queued for a repeat scan.
    /// </summary>
    private sealed class ScanResultStorage
    {
        private bool _isCompleted;

        public AvFileInfo FileInfo { get; private set; }

        public IImmutableList<AvMalwareInfo> MalwareInfo { get; private set; } = ImmutableArray<AvMalwareInfo>.Empty;

        public bool CanBuild => _isCompleted && FileInfo != null;

        public void MarkCompleted()
        {
            _isCompleted = true;
        }

        public void SetFileInfo(AvFileInfo fileInfo)
        {
            FileInfo = Check.NotNull(fileInfo, nameof(fileInfo));
        }

        public void AddMalwareInfo(AvMalwareInfo malwareInfo)
        {
            Check.NotNull(malwareInfo, nameof(malwareInfo));
            // Immutable list, so each add replaces the list and earlier readers keep their
            // snapshot.
            MalwareInfo = MalwareInfo.Add(malwareInfo);
        }
    }
}
