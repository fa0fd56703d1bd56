/*
 * Runs at most one on-demand scan at a time over a list of paths, offers start, pause, resume and
 * cancel controls, and raises lifecycle and progress events. StartAsync builds a CurrentProcess
 * holding a fresh scanner, a cancellation source, a resume event and a completion source, then
 * runs ScanInternalAsync in the background. That method feeds paths into the scanner while a
 * separate thread counts files, and a 250 ms timer publishes progress from the shared progress
 * state. A single-permit semaphore serializes the control methods and the final teardown, and each
 * transition is mirrored into the shared scan state (Running, Paused, NotRunning). Cancel and
 * dispose wait on the completion source, which is set only during teardown.
 */
using Calvotor.Abstractions.Engine;
using Calvotor.Abstractions.OnDemandScan;
using Calvotor.Abstractions.Scanner;
using Calvotor.Scanner.OnDemandScan.ScanStrategies;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Diagnostics;
using Foundation.Common.Power;
using Foundation.Common.Threading;
using Foundation.Common.Time;
using Foundation.Composition.Lifetimes;
using Foundation.Memory;
using Foundation.Sdk.Composition;
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Void = Foundation.Common.Threading.Void;

namespace Calvotor.Scanner.OnDemandScan
{
    /// <summary>
    /// Keeps sleep prevention alive only while a scan is running and not paused, and keeps the
    /// active scan duration net of paused time.
    /// </summary>
    internal sealed class OnDemandScanImpl : IOnDemandScanControls, IOnDemandScanEvents, IDisposable, IAsyncDisposable
    {
        private static readonly NLog.ILogger Log = NLog.LogManager.GetCurrentClassLogger();

        private readonly IFactory<IOnDemandScanner> _onDemandScannerFactory;
        private readonly IFactory<IPreventSleepTask> _preventSleepTaskFactory;
        private readonly IOnDemandScanStateProvider _onDemandScanStateProvider;
        private readonly IOnDemandScanStateControls _onDemandScanStateControl;
        private readonly IMemoryManager _memoryManager;
        private readonly IFactory<IOnDemandScanPathsEnumerator> _scanPathsEnumeratorFactory;
        private readonly ICalendarTimeService _calendarTimeService;
        private readonly IScanProgressStrategy _scanProgressStrategy;
        private readonly IEngineManager _engineManager;

        /// <summary>
        /// One permit, so StartAsync, PauseAsync, ResumeAsync, CancelInternalAsync and the
        /// end-of-scan teardown never touch _currentProcess, _preventSleepTask or the timing fields
        /// at the same time.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreSlim = new(1, 1);

        /// <summary>
        /// Null whenever no scan exists; StartAsync sets it and ScanInternalAsync clears it under
        /// the semaphore once the scan ends.
        /// </summary>
        private CurrentProcess _currentProcess;
        private IPreventSleepTask _preventSleepTask;
        /// <summary>
        /// Active duration is end minus start minus _totalPausedTime, e.g. start 10:00, paused
        /// 10:05 to 10:08, end 10:20 gives 20 - 3 = 17 minutes.
        /// </summary>
        private DateTimeOffset _startTime;
        private DateTimeOffset _pausedTime;
        private TimeSpan _totalPausedTime;

        // IDisposable implementation
        private volatile int _disposed;

        /// <summary>
        /// Every dependency is checked for null before any field is assigned, so a failed check
        /// leaves no half-built instance in use.
        /// </summary>
        public OnDemandScanImpl(IFactory<IOnDemandScanner> onDemandScannerFactory, IFactory<IPreventSleepTask> preventSleepTaskFactory, IOnDemandScanStateProvider onDemandScanStateProvider, IOnDemandScanStateControls onDemandScanStateControl, IMemoryManager memoryManager, IFactory<IOnDemandScanPathsEnumerator> scanPathsEnumeratorFactory, ICalendarTimeService calendarTimeService, IScanProgressStrategy scanProgressStrategy, IEngineManager engineManager)
        {
            Check.NotNull(onDemandScannerFactory, nameof(onDemandScannerFactory));
            Check.NotNull(preventSleepTaskFactory, nameof(preventSleepTaskFactory));
            Check.NotNull(onDemandScanStateProvider, nameof(onDemandScanStateProvider));
            Check.NotNull(onDemandScanStateControl, nameof(onDemandScanStateControl));
            Check.NotNull(memoryManager, nameof(memoryManager));
            Check.NotNull(calendarTimeService, nameof(calendarTimeService));
            Check.NotNull(scanPathsEnumeratorFactory, nameof(scanPathsEnumeratorFactory));
            Check.NotNull(scanProgressStrategy, nameof(scanProgressStrategy));
            Check.NotNull(engineManager, nameof(engineManager));

            _onDemandScannerFactory = onDemandScannerFactory;
            _preventSleepTaskFactory = preventSleepTaskFactory;
            _onDemandScanStateProvider = onDemandScanStateProvider;
            _onDemandScanStateControl = onDemandScanStateControl;
            _memoryManager = memoryManager;
            _scanPathsEnumeratorFactory = scanPathsEnumeratorFactory;
            _calendarTimeService = calendarTimeService;
            _scanProgressStrategy = scanProgressStrategy;
            _engineManager = engineManager;
        }

        // Interface implementations
        public event EventHandler<OnDemandScanDetailsEventArgs> Canceled;

        public event EventHandler<OnDemandScanDetailsEventArgs> Completed;

        public event EventHandler<OnDemandScanPausedEventArgs> Paused;

        public event EventHandler<OnDemandScanProgressEventArgs> ProgressChanged;

        public event EventHandler<OnDemandScanResumedEventArgs> Resumed;

        public event EventHandler Starting;

        public event EventHandler<OnDemandScanStartedEventArgs> Started;

        // IDisposable implementation
        public void Dispose()
        {
            // Exchange returns the previous value, so only the first caller sees 0 and continues,
            // and every later Dispose or DisposeAsync call returns at once.
            if (Convert.ToBoolean(Interlocked.Exchange(ref _disposed, 1)))
            {
                return;
            }

            try
            {
                // The disposed check is skipped because _disposed is already 1; this blocks until
                // the running scan has finished its teardown, and CheckScanInProgress throws
                // InvalidOperationException when there is nothing to cancel.
                CancelInternalAsync(false).GetAwaiter().GetResult();
            }
            catch (InvalidOperationException)
            {
                // Ok, no scan in progress
            }

            // Released only after the cancel has completed, since the teardown in
            // ScanInternalAsync still needs the semaphore.
            _semaphoreSlim.Dispose();
        }

        // IAsyncDisposable implementation
        public async ValueTask DisposeAsync()
        {
            if (Convert.ToBoolean(Interlocked.Exchange(ref _disposed, 1)))
            {
                return;
            }

            try
            {
                // Same sequence as Dispose, but it awaits the scan teardown instead of blocking
                // the calling thread.
                await CancelInternalAsync(false).ConfigureAwait(false);
            }
            catch (InvalidOperationException)
            {
                // Ok, no scan in progress
            }

            _semaphoreSlim.Dispose();
        }

        // IOnDemandScanControls.CancelAsync(..) implementation
        public Task CancelAsync()
        {
            return CancelInternalAsync(true);
        }

        /// <summary>
        /// Cancels the token, tells the scanner to cancel and drops sleep prevention under the
        /// semaphore, then waits outside it for the scan's completion source.
        /// </summary>
        private async Task CancelInternalAsync(bool checkIfDisposed)
        {
            Log.Trace(nameof(CancelInternalAsync));

            if (checkIfDisposed)
            {
                CheckIfObjectIsNotDisposed();
            }

            // Captured inside the lock but awaited after release, because ScanInternalAsync must
            // take the semaphore to set the completion source; awaiting while holding it would
            // never finish.
            Task completionTask = null;
            await _semaphoreSlim.WaitAsync().ConfigureAwait(false);

            try
            {
                CheckScanInProgress();
                Log.Info($"Canceling {nameof(OnDemandScanImpl)}. All pauses and resumes will be ignored.");

                // The token is canceled first so the enumerator, the counting thread, the timer
                // check and the final Canceled-or-Completed choice all see it.
                _currentProcess.CancellationTokenSource.Cancel();
                await _currentProcess.Scanner.CancelAsync().ConfigureAwait(false);

                DestroyPreventSleepTask();
                completionTask = _currentProcess.TaskCompletionSource.Task;
            }
            finally
            {
                _semaphoreSlim.Release();
            }

            if (completionTask != null)
            {
                try
                {
                    // Teardown sets the source as canceled when the token was canceled, so this
                    // await throws OperationCanceledException, which is the expected outcome here.
                    await completionTask.ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    // Ok, we've just canceled the scan
                }
            }
        }

        // IOnDemandScanControls.PauseAsync(..) implementation
        public async Task PauseAsync()
        {
            // Records the pause start for ResumeAsync, pauses the scanner and resets the resume
            // event so that enumeration and counting, which receive that event, can block until it
            // is set again.
            Log.Trace(nameof(PauseAsync));
            CheckIfObjectIsNotDisposed();

            await _semaphoreSlim.WaitAsync().ConfigureAwait(false);

            try
            {
                CheckScanInProgress();
                CheckScanIsNotPaused();
                _pausedTime = _calendarTimeService.GetCurrent();

                _currentProcess.Scanner.Pause();
                _currentProcess.ResumeEvent.Reset();

                DestroyPreventSleepTask();
                _onDemandScanStateControl.SetState(AvOnDemandScanState.Paused);
                Log.Info($"Scan paused.");
            }
            finally
            {
                _semaphoreSlim.Release();
            }

            // Raised after the semaphore is released, so a handler can call back into the control
            // methods without waiting on this call.
            Paused.SafeInvoke(this, new OnDemandScanPausedEventArgs(_pausedTime));
        }

        // IOnDemandScanControls.ResumeAsync(..) implementation
        public async Task ResumeAsync()
        {
            Log.Trace(nameof(ResumeAsync));
            CheckIfObjectIsNotDisposed();
            // Resuming requires a running engine, just as starting does; pausing and cancelling do
            // not.
            CheckIfEngineIsRunning();

            await _semaphoreSlim.WaitAsync().ConfigureAwait(false);

            DateTimeOffset currentTime;
            TimeSpan pausedForTime;

            try
            {
                CheckScanInProgress();
                CheckScanIsPaused();
                _currentProcess.Scanner.Resume();
                _currentProcess.ResumeEvent.Set();
                MakeSurePreventSleepTaskIsCreated();
                currentTime = _calendarTimeService.GetCurrent();
                // Example: paused at 10:05 and resumed at 10:08 gives 3 minutes, added to the
                // total that ScanInternalAsync subtracts from the elapsed time.
                pausedForTime = currentTime - _pausedTime;
                _totalPausedTime += pausedForTime;
                _onDemandScanStateControl.SetState(AvOnDemandScanState.Running);
                Log.Info($"Scan resumed after {pausedForTime}.");
            }
            finally
            {
                _semaphoreSlim.Release();
            }

            Resumed.SafeInvoke(this, new OnDemandScanResumedEventArgs(currentTime, pausedForTime));
        }

        // IOnDemandScanControls.StartAsync(..) implementation
        public async Task StartAsync(IImmutableList<string> paths)
        {
            Log.Trace(nameof(StartAsync));
            // An empty path list is rejected before the disposed and engine checks.
            Check.NotEmpty(paths, nameof(paths));
            CheckIfObjectIsNotDisposed();
            CheckIfEngineIsRunning();

            await _semaphoreSlim.WaitAsync().ConfigureAwait(false);

            try
            {
                // Both the shared state must be NotRunning and no local process may exist,
                // otherwise InvalidOperationException is thrown and nothing is created.
                EnsureScanIsIdle();
                EnsureScanIsNotInProgress();
                // Unlike Started, Starting is raised while the semaphore is held, so its handlers
                // must not call the control methods.
                Starting.SafeInvoke(this, EventArgs.Empty);
                Log.Info($"Preparing scan of {string.Join(", ", paths)}...");
                // Each scan gets a new scanner from CreateTransient; it is disposed during
                // teardown.
                _currentProcess = new CurrentProcess(_onDemandScannerFactory.CreateTransient());
                _onDemandScanStateControl.SetState(AvOnDemandScanState.Running);
                _startTime = _calendarTimeService.GetCurrent();
                _totalPausedTime = TimeSpan.Zero;
                MakeSurePreventSleepTaskIsCreated();

                // The task is discarded; the caller learns of the outcome through the events and
                // the completion source, not through this task.
                _ = Task.Run(() => ScanWithIntensiveOperationAsync(paths));
            }
            finally
            {
                _semaphoreSlim.Release();
            }

            // Raised after release, with the recorded start time and an array copy of the paths.
            Started.SafeInvoke(this, new OnDemandScanStartedEventArgs(_startTime, paths.ToArray()));
        }

        private async Task ScanWithIntensiveOperationAsync(IImmutableList<string> paths)
        {
            // The intensive-operation scope spans the whole scan, including its teardown.
            using (_memoryManager.StartIntensiveOperation(IntensiveOperationParams.Default))
            {
                await ScanInternalAsync(paths).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Scans the paths, then raises Canceled or Completed and tears down the current process;
        /// the local handlers below update the progress state that the timer reads.
        /// </summary>
        private async Task ScanInternalAsync(IImmutableList<string> paths)
        {
            var currentProgressState = new OnDemandScanProgressState();
            var faulted = false;
            // Reset so percentages from a previous scan do not carry into this one.
            _scanProgressStrategy.Reset();
            // Handlers are removed in the inner finally before the scanner is disposed.
            _currentProcess.Scanner.FileScanningChanged += OnScannerFileScanningChanged;
            _currentProcess.Scanner.FileScanned += OnScannerFileScanned;
            ((IScannerEvents)_currentProcess.Scanner).ThreatDetected += OnScannerThreatDetected;
            // First tick after 250 ms and then every 250 ms, each receiving currentProgressState
            // as its state.
            var progressTimer = new Timer(OnProgressTimerTick, currentProgressState, 250, 250);

            try
            {
                // One enumerator serves both FillItemsCollection on this thread and CountFiles on
                // the counting thread.
                using var scanPathsEnumerator = _scanPathsEnumeratorFactory.CreateTransient();
                // A separate source lets JoinCountingThread stop only the count without cancelling
                // the scan.
                using var countCancellationTokenSource = new CancellationTokenSource();
                // A background thread, so it never keeps the process alive on its own.
                var thread = new Thread(CountDiscoveredFiles)
                {
                    IsBackground = true
                };

                try
                {
                    try
                    {
                        thread.Start(currentProgressState);
                        // Blocks while queuing items into the scanner's collection, honouring the
                        // resume event and the scan token.
                        scanPathsEnumerator.FillItemsCollection(paths, _currentProcess.Scanner.ScanItemsCollection, _currentProcess.ResumeEvent, _currentProcess.CancellationTokenSource.Token);
                        await scanPathsEnumerator.DisposeAsync().ConfigureAwait(false);
                        // Waits for the count so the progress state has its final discovered
                        // figure before the overall count is applied.
                        JoinCountingThread();

                        // Once discovery has ended, the scanner's overall item count is handed to
                        // the progress state.
                        currentProgressState.FinalizeDiscovering(_currentProcess.Scanner.ScanItemsCollection.OverallItemsCount);

                        // Returns when the scanner has processed every queued item, or throws on
                        // cancellation.
                        await _currentProcess.Scanner.WaitForCompleteAsync().ConfigureAwait(false);
                    }
                    catch (OperationCanceledException)
                    {
                        // Cancellation is not a fault: faulted stays false, and the token later
                        // selects the Canceled event.
                        Log.Info($"{nameof(OnDemandScanImpl)} was canceled.");
                    }
                    catch (Exception e)
                    {
                        // Any other error is logged and reported and marks the summary line with
                        // NOT; the Completed event is still raised unless the token was canceled.
                        Log.Error(e, $"Exception occurred while {nameof(ScanInternalAsync)}.");
                        ExceptionPolicy.ReportException(e);
                        faulted = true;
                    }
                }
                finally
                {
                    // Repeated here for paths where an exception skipped the first join; a thread
                    // that has already ended is joined at once.
                    JoinCountingThread();
                    _currentProcess.Scanner.FileScanningChanged -= OnScannerFileScanningChanged;
                    _currentProcess.Scanner.FileScanned -= OnScannerFileScanned;
                    ((IScannerEvents)_currentProcess.Scanner).ThreatDetected -= OnScannerThreatDetected;
                    _currentProcess.Scanner.Dispose();
                    // Sleep prevention ends as soon as scanning stops, before the events and the
                    // teardown.
                    DestroyPreventSleepTask();
                }

                // Runs on the counting thread and adds one to Discovered for each file it finds.
                void CountDiscoveredFiles(object state)
                {
                    var stopwatch = Stopwatch.StartNew();
                    var scanProgressState = (OnDemandScanProgressState)state;

                    try
                    {
                        // Counting stops if either the scan is canceled or JoinCountingThread
                        // gives up waiting.
                        using var linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(_currentProcess.CancellationTokenSource.Token, countCancellationTokenSource.Token);
                        scanPathsEnumerator.CountFiles(paths, scanProgressState.IncrementDiscovered, _currentProcess.ResumeEvent, linkedTokenSource.Token);

                        if (linkedTokenSource.Token.IsCancellationRequested)
                        {
                            Log.Info($"{nameof(scanPathsEnumerator)} {nameof(scanPathsEnumerator.CountFiles)} was canceled.");
                        }
                        else
                        {
                            Log.Info($"{nameof(scanPathsEnumerator)} {nameof(scanPathsEnumerator.CountFiles)} completed in {stopwatch.Elapsed}. Files count: {scanProgressState.Discovered}.");
                        }
                    }
                    catch (Exception exception)
                    {
                        Log.Error(exception, $"Exception occurred while {nameof(CountDiscoveredFiles)}.");
                    }
                    finally
                    {
                        // Always marks discovery complete, even after an error or cancellation, so
                        // the progress strategy stops treating the count as partial.
                        scanProgressState.CompleteDiscovering();
                    }
                }

                // Escalates over three attempts: wait 2 s and then cancel the count token, wait 2
                // s and then abort the thread, wait 4 s and then give up, for at most 8 s in
                // total.
                void JoinCountingThread()
                {
                    for (var i = 0; i < 3; i++)
                    {
                        TimeSpan joinTime = i <= 1 ? TimeSpan.FromSeconds(2) : TimeSpan.FromSeconds(4);

                        if (thread.Join(joinTime))
                        {
                            break;
                        }

                        Log.Error($"{nameof(scanPathsEnumerator)} {nameof(scanPathsEnumerator.CountFiles)} did not return in time. Attempt: {i}.");

                        switch (i)
                        {
                            case 0:
                                countCancellationTokenSource.Cancel();
                                break;
                            case 1:
                                thread.Abort();
                                break;
                        }
                    }
                }
            }
            finally
            {
                // Stops further progress ticks before the final event is raised.
                progressTimer.Dispose();
            }

            var currentTime = _calendarTimeService.GetCurrent();
            // Elapsed wall time minus all pauses, e.g. 20 minutes elapsed with 3 minutes paused
            // gives 17.
            var totalTime = currentTime - _startTime - _totalPausedTime;
            var args = new OnDemandScanDetailsEventArgs(Percentage.Completed, currentProgressState.Scanned, currentProgressState.Threats, currentTime, totalTime, currentProgressState.LastScannedFile, currentProgressState.OneOfScanningFile);
            (_currentProcess.CancellationTokenSource.Token.IsCancellationRequested ? Canceled : Completed).SafeInvoke(this, args);
            Log.Info($"Scan{(faulted ? " NOT" : string.Empty)} completed in {totalTime}. Discovered: {currentProgressState.Discovered}. Scanned: {currentProgressState.Scanned}. Threats: {currentProgressState.Threats}.");

            // Teardown runs under the semaphore so it cannot overlap a control call that reads
            // _currentProcess.
            await _semaphoreSlim.WaitAsync().ConfigureAwait(false);

            try
            {
                if (_currentProcess.CancellationTokenSource.Token.IsCancellationRequested)
                {
                    // A canceled source makes waiters in CancelInternalAsync throw
                    // OperationCanceledException; otherwise they complete normally.
                    _currentProcess.TaskCompletionSource.TrySetCanceled(_currentProcess.CancellationTokenSource.Token);
                }
                else
                {
                    _currentProcess.TaskCompletionSource.TrySetResult(default);
                }

                // Clearing the process and setting NotRunning is what lets the next StartAsync
                // pass its idle checks.
                _currentProcess.Dispose();
                _currentProcess = null;
                _onDemandScanStateControl.SetState(AvOnDemandScanState.NotRunning);
            }
            finally
            {
                _semaphoreSlim.Release();
            }

            void OnScannerFileScanningChanged(object sender, FileScanningChangedEventArgs e)
            {
                // A null file name is stored as an empty string.
                currentProgressState.OneOfScanningFile = e.File ?? string.Empty;
            }

            // Counts each scanned file and keeps its name as the last scanned file.
            void OnScannerFileScanned(object sender, FileScanEventArgs e)
            {
                currentProgressState.IncrementScanned();
                currentProgressState.LastScannedFile = e.FileInfo.Name;
            }

            void OnScannerThreatDetected(object sender, ThreatDetectedEventArgs e)
            {
                currentProgressState.IncrementThreats();
            }
        }

        private void OnProgressTimerTick(object state)
        {
            // Skips the tick when there is no process or the scanner is paused or canceled, so no
            // progress events appear while paused or after cancellation.
            if (_currentProcess is not { Scanner: { IsPaused: false, IsCancelled: false} })
            {
                // We might have been paused or canceled before entering this critical section
                return;
            }

            var scanProgressState = (OnDemandScanProgressState) state;
            // The strategy turns the scanned and discovered counts, plus whether discovery has
            // finished, into the percentage shown.
            var convertedPercentage = _scanProgressStrategy.Process(scanProgressState.Scanned, scanProgressState.Discovered, scanProgressState.DiscoveringCompleted);
            var args = new OnDemandScanProgressEventArgs(convertedPercentage, scanProgressState.Scanned, scanProgressState.Threats, scanProgressState.LastScannedFile, scanProgressState.OneOfScanningFile);
            ProgressChanged.SafeInvoke(this, args);
        }

        private void CheckIfObjectIsNotDisposed()
        {
            if (_disposed != 0)
            {
                throw new ObjectDisposedException(nameof(OnDemandScanImpl));
            }
        }

        private void EnsureScanIsNotInProgress()
        {
            if (_currentProcess != null)
            {
                throw new InvalidOperationException("Scan is currently in progress.");
            }
        }

        private void CheckScanInProgress()
        {
            if (_currentProcess == null)
            {
                throw new InvalidOperationException("No scan is currently in progress.");
            }
        }

        /// <summary>
        /// With no process the null-conditional yields null, so nothing is thrown; callers run
        /// CheckScanInProgress first.
        /// </summary>
        private void CheckScanIsNotPaused()
        {
            if (_currentProcess?.Scanner.IsPaused == true)
            {
                throw new InvalidOperationException("Scan is already paused.");
            }
        }

        /// <summary>
        /// Likewise passes when there is no process; ResumeAsync relies on CheckScanInProgress
        /// running first.
        /// </summary>
        private void CheckScanIsPaused()
        {
            if (_currentProcess?.Scanner.IsPaused == false)
            {
                throw new InvalidOperationException("Scan is not paused.");
            }
        }

        private void CheckIfEngineIsRunning()
        {
            if (_engineManager.State != EngineState.Running)
            {
                throw new InvalidOperationException("Engine is not running.");
            }
        }

        /// <summary>
        /// Reads the shared scan state, which may differ from _currentProcess, and requires
        /// NotRunning.
        /// </summary>
        private void EnsureScanIsIdle()
        {
            var currentState = _onDemandScanStateProvider.State;

            if (currentState != AvOnDemandScanState.NotRunning)
            {
                throw new InvalidOperationException($"Scan should be in {AvOnDemandScanState.NotRunning} state. Current state: {currentState}.");
            }
        }

        /// <summary>
        /// Creates at most one task; ResumeAsync calls it again after PauseAsync has destroyed the
        /// previous one.
        /// </summary>
        private void MakeSurePreventSleepTaskIsCreated()
        {
            if (_preventSleepTask == null)
            {
                _preventSleepTask = _preventSleepTaskFactory.CreateTransient();
            }
        }

        /// <summary>
        /// Can be called repeatedly, as pause, cancel and the scan's own cleanup all do.
        /// </summary>
        private void DestroyPreventSleepTask()
        {
            if (_preventSleepTask != null)
            {
                _preventSleepTask.Dispose();
                _preventSleepTask = null;
            }
        }

        /// <summary>
        /// Bundles what one scan run needs: its scanner, the completion source that waiters await,
        /// the cancellation source, and the event that pausing resets.
        /// </summary>
        private sealed class CurrentProcess : IDisposable
        {
            private readonly IOnDemandScanner _onDemandScanner;
            private readonly TaskCompletionSource<Void> _taskCompletionSource;
            private readonly CancellationTokenSource _cancellationTokenSource;
            private readonly ManualResetEvent _resumeEvent;

            public CurrentProcess(IOnDemandScanner onDemandScanner)
            {
                _onDemandScanner = onDemandScanner;
                // Continuations run asynchronously, so awaiting cancellers do not resume inline
                // inside teardown while it still holds the semaphore.
                _taskCompletionSource = new TaskCompletionSource<Void>(TaskCreationOptions.RunContinuationsAsynchronously);
                _cancellationTokenSource = new CancellationTokenSource();
                // Created set, meaning not paused; PauseAsync resets it and ResumeAsync sets it
                // again.
                _resumeEvent = new ManualResetEvent(true);
            }

            public IOnDemandScanner Scanner => _onDemandScanner;

            public TaskCompletionSource<Void> TaskCompletionSource => _taskCompletionSource;

            public CancellationTokenSource CancellationTokenSource => _cancellationTokenSource;

            public ManualResetEvent ResumeEvent => _resumeEvent;

            /// <summary>
            /// Releases the token source, the scanner and the resume event.
            /// </summary>
            public void Dispose()
            {
                CancellationTokenSource.Dispose();
                Scanner.Dispose();
                ResumeEvent.Dispose();
            }
        }
    }
}
