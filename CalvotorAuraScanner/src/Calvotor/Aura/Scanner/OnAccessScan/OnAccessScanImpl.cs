/*
 * Connects an on-access file driver to the antimalware scanners and turns each driver notification
 * into an access verdict. Enable initializes the driver with HandleScanCallback and then builds
 * the worker pool, freeze guard and scanner components. Disable tears these down in reverse and
 * uninitializes the driver. Create requests are scanned immediately, Execute requests are scanned
 * later by the deferred scanner, and Write requests go to ransomware analysis. Results,
 * quarantines and terminations flow back through events and the result handler. Work that depends
 * on the scanners runs inside NoFreeze under the read side of _lockEvent, so a state change waits
 * for that work to finish.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Calvotor.Abstractions;
using Calvotor.Abstractions.Engine;
using Calvotor.Abstractions.OnAccessScan;
using Calvotor.Abstractions.RansomwareScan;
using Calvotor.Abstractions.Scanner;
using Calvotor.Aura.Communicator.Communication.Models;
using Calvotor.Aura.Communicator.Services;
using Calvotor.Scanner.Whitelist;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Diagnostics;
using Foundation.Common.IO;
using Foundation.Common.Threading;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition;
using Microsoft.Extensions.Logging;
using Nito.AsyncEx;


namespace Calvotor.Aura.Scanner.OnAccessScan;

/// <summary>
/// Its lifecycle moves through Enabling, Enabled, Disabling and Disabled. Enable and Disable
/// serialize on _sync, while the two dispose methods serialize on _lockLocal.
/// </summary>
internal sealed class OnAccessScanImpl :
    IOnAccessScanStateProvider,
    IOnAccessScanControls,
    IScannerEventsSource,
    IRansomwareScannerEvents
{
    private readonly ILogger _logger;

    private readonly IOnAccessService _service;

    private readonly IOnAccessScanSettings _scanSettings;

    private readonly IFactory<IOnAccessDeferredFileScanner> _deferredFileScannerFactory;

    private readonly IFactory<IOnAccessImmediateFileScanner> _immediateFileScannerFactory;

    private readonly IFactory<IOnAccessRansomwareScanner> _ransomwareScannerFactory;

    private readonly IFactory<IOnAccessFileRescanner> _fileRescannerFactory;

    private readonly IOnAccessScanResultHandler _scanResultHandler;

    private readonly IScanner _scanner;

    /// <summary>
    /// Built on first lookup, and that build also assigns _whitelistLifetimeStrategy. The strategy
    /// therefore stays null, and disposal has nothing to unload, until some callback first checks
    /// the whitelist.
    /// </summary>
    private readonly Lazy<IWhitelistProvider> _whitelist;

    private readonly IOnAccessScanModerator _scanModerator;

    private readonly IFactory<IThreadFreezeGuard<int>> _freezeGuardFactory;

    private readonly ILogicalPathResolver _logicalPathResolver;

    private readonly IExecuteBlockListProvider _executeBlockListProvider;

    private readonly IProcessTerminator _processTerminator;

    private readonly IEngineManager _engineManager;

    /// <summary>
    /// Created once in the constructor, so Initialize receives a single delegate instance that this
    /// object keeps referenced.
    /// </summary>
    private readonly ScanCallbackHandler _scanCallbackHandler;

    /// <summary>
    /// Carries the scanner Id and ThreatDetectedHandler into every result-handler call, so
    /// detections found there come back out as ThreatDetected.
    /// </summary>
    private readonly ScannerContext _scannerContext;

    /// <summary>
    /// Guards Enable, Disable and driver setup and teardown. Monitor locks are reentrant, so
    /// EnsureDriverInitialized can lock again inside Enable.
    /// </summary>
    private readonly object _sync = new object();

    /// <summary>
    /// Lets exactly one of Dispose or DisposeAsync do the teardown; the other call then sees
    /// _isDisposed and returns.
    /// </summary>
    private readonly AsyncLock _lockLocal = new AsyncLock();

    /// <summary>
    /// The State setter takes the write side and NoFreeze takes the read side. A state change
    /// therefore blocks until running callbacks leave NoFreeze, and no callback starts scanner work
    /// in the middle of a transition.
    /// </summary>
    private readonly ReaderWriterLockSlim _lockEvent = new ReaderWriterLockSlim();

    private AvOnAccessScanState _state;

    /// <summary>
    /// Set only after Initialize succeeds and cleared only after Uninitialize succeeds, so a failed
    /// call leaves the flag unchanged.
    /// </summary>
    private bool _driverInitialized;

    private bool _isDisposed;

    /// <summary>
    /// Incremented atomically for each callback that reaches scanning, so trace lines from
    /// concurrent driver threads can be paired up.
    /// </summary>
    private long _callbackId;

    /// <summary>
    /// These four component fields are null while disabled and are filled by StartCore; NotNullArg
    /// turns any use while they are null into an InvalidOperationException.
    /// </summary>
    private IOnAccessDeferredFileScanner? _deferredFileScanner;

    private IOnAccessImmediateFileScanner? _immediateFileScanner;

    private IOnAccessRansomwareScanner? _ransomwareScanner;

    private IOnAccessFileRescanner? _fileRescanner;

    /// <summary>
    /// Holds the asynchronous result-handling tasks; StopCore disposes it and sets it to null.
    /// </summary>
    private TaskPool? _workerTasks;

    private ExplicitLifetimeStrategy<IWhitelistProvider>? _whitelistLifetimeStrategy;

    /// <summary>
    /// Wraps each driver callback with CallbackTimeout; it is created in StartCore and disposed in
    /// StopCore.
    /// </summary>
    private IThreadFreezeGuard<int>? _freezeGuard;

    public OnAccessScanImpl(
        ILogger<OnAccessScanImpl> logger,
        IOnAccessService onAccessService,
        IOnAccessScanSettings onAccessScanSettings,
        IFactory<IOnAccessDeferredFileScanner> onAccessDeferredFileScannerFactory,
        IFactory<IOnAccessImmediateFileScanner> onAccessImmediateFileScannerFactory,
        IFactory<IOnAccessRansomwareScanner> onAccessRansomwareScannerFactory,
        IFactory<IOnAccessFileRescanner> onAccessFileRescannerFactory,
        IOnAccessScanResultHandler scanResultHandler,
        IScannerFactory scannerFactory,
        IFactory<IWhitelistProvider> whitelistProviderFactory,
        IOnAccessScanModerator scanModerator,
        IFactory<IThreadFreezeGuard<int>> threadFreezeGuardFactory,
        ILogicalPathResolver logicalPathResolver,
        IExecuteBlockListProvider executeBlockListProvider,
        IProcessTerminator processTerminator,
        IEngineManager engineManager)
    {
        // Every dependency is validated before any field is assigned, so a null argument fails
        // before the scanner below is created.
        Check.NotNull(logger);
        Check.NotNull(onAccessService);
        Check.NotNull(onAccessScanSettings);
        Check.NotNull(onAccessDeferredFileScannerFactory);
        Check.NotNull(onAccessImmediateFileScannerFactory);
        Check.NotNull(onAccessRansomwareScannerFactory);
        Check.NotNull(onAccessFileRescannerFactory);
        Check.NotNull(scanResultHandler);
        Check.NotNull(scannerFactory);
        Check.NotNull(whitelistProviderFactory);
        Check.NotNull(scanModerator);
        Check.NotNull(threadFreezeGuardFactory);
        Check.NotNull(logicalPathResolver);
        Check.NotNull(executeBlockListProvider);
        Check.NotNull(processTerminator);
        Check.NotNull(engineManager);

        _logger = logger;
        _service = onAccessService;
        _scanSettings = onAccessScanSettings;
        _deferredFileScannerFactory = onAccessDeferredFileScannerFactory;
        _immediateFileScannerFactory = onAccessImmediateFileScannerFactory;
        _ransomwareScannerFactory = onAccessRansomwareScannerFactory;
        _fileRescannerFactory = onAccessFileRescannerFactory;
        // The scanner is created up front and disposed only with this object; its Id identifies
        // this scanner in _scannerContext.
        _scanner = scannerFactory.CreateScan(Calvotor.Abstractions.Scanner.ScannerType.OnAccessMirror, this);
        _scannerContext = new ScannerContext(_scanner.Id, ThreatDetectedHandler);
        _scanResultHandler = scanResultHandler;
        // The explicit lifetime strategy lets disposal unload the provider. The symlink resolver
        // passed here hands back the path it was given and reports no resolution.
        _whitelist = new Lazy<IWhitelistProvider>(() => whitelistProviderFactory.Create(
            _whitelistLifetimeStrategy = new ExplicitLifetimeStrategy<IWhitelistProvider>(),
            new ExplicitDependency(typeof(ISymlinkResolver), new NoneSymlinkResolver(), true)));
        _scanModerator = scanModerator;
        _freezeGuardFactory = threadFreezeGuardFactory;
        _logicalPathResolver = logicalPathResolver;
        _executeBlockListProvider = executeBlockListProvider;
        _processTerminator = processTerminator;
        _engineManager = engineManager;
        _scanCallbackHandler = HandleScanCallback;
    }

    public event EventHandler? StateChanged;

    public event EventHandler<Calvotor.Abstractions.Scanner.ThreatDetectedEventArgs>? ThreatDetected;

    public event EventHandler<ProcessTerminatedEventArgs>? ProcessTerminated;

    public event EventHandler<ValueEventArgs<RansomwareScanItem>>? ScanProcessForRansomwareStarted;

    public AvOnAccessScanState State
    {
        get => _state;
        private set
        {
            // Assigning the current value does nothing: no lock is taken, nothing is logged and no
            // event is raised.
            if (_state != value)
            {
                // Blocks until every callback holding the read lock in NoFreeze has returned.
                _lockEvent.EnterWriteLock();

                var oldState = _state;

                _state = value;

                _logger.LogInformation(nameof(State) + ": {Old} => {New}", oldState, _state);

                _lockEvent.ExitWriteLock();

                // Raised only after the write lock is released, so handlers never run while the
                // lock is held.
                StateChanged.SafeInvoke(this, EventArgs.Empty);
            }
        }
    }


    /// <summary>
    /// Runs once under _lockLocal. It disables scanning, disposes the scanner and the event lock,
    /// then blocks on unloading the whitelist if it was ever created.
    /// </summary>
    public void Dispose()
    {
        using (_lockLocal.Lock())
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            try
            {
                // Disable reports a failed driver disconnect as ScannerException; that case is
                // ignored here so the rest of the teardown still runs.
                Disable();
            }
            catch (ScannerException)
            {
            }


            _scanner.Dispose();

            _lockEvent.Dispose();

            _whitelistLifetimeStrategy?.UnloadAsync().GetAwaiter().GetResult();
        }
    }


    /// <summary>
    /// Same sequence as Dispose, but it awaits the lock and the whitelist unload instead of
    /// blocking.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        using (await _lockLocal.LockAsync().ConfigureAwait(false))
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            try
            {
                Disable();
            }
            catch (ScannerException)
            {
            }


            _scanner.Dispose();

            _lockEvent.Dispose();

            if (_whitelistLifetimeStrategy != null)
            {
                await _whitelistLifetimeStrategy.UnloadAsync().ConfigureAwait(false);
            }
        }
    }


    public void Enable()
    {
        lock (_sync)
        {
            // The driver is initialized before the state check, so this throws
            // InvalidOperationException when the engine is not Running, even if scanning is
            // already enabled.
            EnsureDriverInitialized();
            // Only a Disabled instance starts; calls made in Enabling, Enabled or Disabling return
            // without effect.
            if (State != AvOnAccessScanState.Disabled)
            {
                return;
            }

            _logger.LogInformation("Enable OnAccess scan");

            // Until State reaches Enabled, HandleScanCallback grants every request at once, so
            // callbacks never touch scanners that StartCore is still creating.
            State = AvOnAccessScanState.Enabling;

            try
            {
                StartCore();
            }
            catch
            {
                // Disable accepts the Enabling state, so it disposes whatever StartCore had
                // created and uninitializes the driver. Its own errors are dropped so the original
                // exception is rethrown.
                try
                {
                    Disable();
                }
                catch
                {
                }
                throw;
            }

            State = AvOnAccessScanState.Enabled;

            _logger.LogInformation("OnAccess scan is enabled");
        }
    }

    public void Disable()
    {
        lock (_sync)
        {
            // Only Enabling or Enabled are stopped; repeated calls and calls on a disabled
            // instance return immediately.
            if (State is not (AvOnAccessScanState.Enabling
                             or AvOnAccessScanState.Enabled))
            {
                return;
            }

            _logger.LogInformation("Disable OnAccess scan");

            // Once Disabling is set, new callbacks grant access immediately, and setting it has
            // already waited for running NoFreeze work to drain.
            State = AvOnAccessScanState.Disabling;

            StopCore();

            State = AvOnAccessScanState.Disabled;

            _logger.LogInformation("OnAccess scan is disabled");

            // The driver is released after the state is already Disabled, so a ScannerException
            // thrown here leaves the scan disabled while the driver flag stays set.
            EnsureDriverUninitialized();
        }
    }

    /// <summary>
    /// Returns the field unchanged when it is set; otherwise it names the field in an
    /// InvalidOperationException.
    /// </summary>
    private static T NotNullArg<T>(T? field, string name)
    {
        if (field is null)
        {
            throw new InvalidOperationException(name + " is not initialized");
        }

        return field;
    }



    private void EnsureDriverInitialized()
    {
        lock (_sync)
        {
            if (_driverInitialized)
            {
                return;
            }

            // The driver is never connected while the engine is in any state other than Running.
            if (_engineManager.State != EngineState.Running)
            {
                throw new InvalidOperationException("The antimalware engine is not running.");
            }


            // Registers the crash hook that lets HandleExceptionInfo release the driver if the
            // process hits an unhandled exception.
            ExceptionManager.AddExceptionHandler(HandleExceptionInfo);

            var threadsCount = _scanSettings.DriverCommunicationThreadsCount;
            _logger.LogInformation("Driver callback threads count: {Value}", threadsCount);
            try
            {
                // The configured thread count and the stored callback delegate are handed to the
                // driver service together.
                _service.Initialize(threadsCount, _scanCallbackHandler);
                _logger.LogInformation("The driver has been initialized, notification handler threads count: {Value}.",
                    threadsCount);

                _driverInitialized = true;
            }
            catch (Win32Exception ex)
            {
                _logger.LogError(ex, "Driver initialization error");
                throw new ScannerException("Failed to connect to OnAccess driver", ex);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Driver initialization error");
                ExceptionPolicy.ReportException(ex);
                throw;
            }
        }
    }

    private void EnsureDriverUninitialized()
    {
        lock (_sync)
        {
            if (!_driverInitialized)
            {
                return;
            }

            _logger.LogInformation("Uninitializing the OnAccess driver");
            try
            {
                _service.Uninitialize();
                _logger.LogInformation("The driver has been uninitialized");

                _driverInitialized = false;
            }
            catch (Win32Exception ex)
            {
                _logger.LogError(ex, "Driver uninitialization error");
                throw new ScannerException("Failed to disconnect from OnAccess driver", ex);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Driver uninitialization error");
                ExceptionPolicy.ReportException(ex);
                throw;
            }

            // The crash hook is removed only after a successful uninitialize, because both catch
            // blocks rethrow and skip this line.
            ExceptionManager.RemoveExceptionHandler(HandleExceptionInfo);
        }
    }

    /// <summary>
    /// Returns a ScanResult code as an int for the driver. Any exception that escapes is logged and
    /// reported, then the request is granted, so a failure here does not block file access.
    /// </summary>
    private int HandleScanCallback(RealtimeNotification e)
    {
        try
        {
            // A quick check without the lock; NoFreeze repeats the check under the read lock and
            // returns AccessGranted if the state changed in between.
            if (State != AvOnAccessScanState.Enabled)
            {
                return (int)ScanResult.AccessGranted;
            }

            // The guard runs the work with CallbackTimeout. Inside it, NoFreeze supplies
            // AccessGranted as its fallback when scanning is no longer Enabled.
            return NotNullArg(_freezeGuard, nameof(_freezeGuard))
                .Execute(() => NoFreeze(() =>
                    {
                        var callbackId = Interlocked.Increment(ref _callbackId);

                        _logger.LogTrace("{CallbackId}: start processing - {CallbackParams}", callbackId, e);

                        var stopwatch = Stopwatch.StartNew();

                        try
                        {
                            // Whitelisted files are granted before any scan, block-list check or
                            // ransomware analysis, for every call type.
                            if (_whitelist.Value.IsWhitelisted(e.FileName))
                            {
                                _logger.LogDebug("Skipped by whitelist - {CallbackParams}", e);
                                return (int)ScanResult.AccessGranted;
                            }

                            var filePath = LongPathHelper.GetWin32LongPath(e.FileName);
                            // The item starts as ScannerCallType.Own and is copied with a call
                            // type specific to each branch below.
                            var scanItem = new FileScanItem(filePath, ScannerCallType.Own);
                            var ransomwareProcessItem = new RansomwareScanItem(e.ProcessName, e.ProcessID, filePath);

                            switch (e.CallType)
                            {
                                // Steps in order: block list, ransomware priority, immediate scan,
                                // verdict. With moderator Include, the process is analyzed before
                                // the file scan. With Exclude, it is analyzed only if the scan
                                // returns no malware and a result other than Denied, Analyzed or
                                // Ok. With Default, which means no ransomware scanner, it is never
                                // analyzed.
                                case TypeOfCall.Create:
                                    {
                                        if (_executeBlockListProvider.Contains(filePath))
                                        {
                                            _logger.LogInformation("Blocked malicious execution - {CallbackParams}", e);
                                            return (int)ScanResult.AccessDenied;
                                        }

                                        var moderatorResult =
                                            ModeratorCheckRansomwareScanItem(ransomwareProcessItem);
                                        if (moderatorResult == RansomwareScanModeratorResult.Include)
                                        {
                                            ScanProcessForRansomware(ransomwareProcessItem);
                                        }

                                        var scanItem2 = scanItem with
                                        {
                                            ScannerCallType = ScannerCallType.ImmediateScan
                                        };
                                        var scanResult = NotNullArg(_immediateFileScanner, nameof(_immediateFileScanner))
                                            .ScanFile(scanItem2);
                                        // The result handler gets every immediate result before
                                        // the verdict is chosen, so detections are handled even
                                        // when access is denied.
                                        HandleScanResultCore(scanResult);

                                        if (scanResult.IsMalware)
                                        {
                                            _logger.LogInformation("A malware has been detected - {CallbackParams}",
                                                e);
                                            return (int)ScanResult.AccessDenied;
                                        }

                                        if (scanResult.ScanResult == Calvotor.Aura.Communicator.Communication.Models.ScanFileResult.Denied)
                                        {
                                            _logger.LogInformation("The file access is denied - {CallbackParams}",
                                                e);
                                            return (int)ScanResult.AccessDenied;
                                        }

                                        if (scanResult.ScanResult == Calvotor.Aura.Communicator.Communication.Models.ScanFileResult.Analyzed)
                                        {
                                            // not scanned by on-access heuristics, but analyzed by on-access scan in block-only mode
                                            _logger.LogInformation("Permission is required - {CallbackParams}", e);
                                            return (int)ScanResult.RequestPermission;
                                        }

                                        if (scanResult.ScanResult == Calvotor.Aura.Communicator.Communication.Models.ScanFileResult.Ok)
                                        {
                                            // not scanned by on-access heuristics
                                            _logger.LogInformation(
                                                "Permission is required due to the file has not been scanned - {CallbackParams}",
                                                e);
                                            return (int)ScanResult.RequestPermissionNotScanned;
                                        }

                                        if (moderatorResult == RansomwareScanModeratorResult.Exclude)
                                        {
                                            ScanProcessForRansomware(ransomwareProcessItem);
                                        }

                                        return (int)ScanResult.AccessGranted;
                                    }
                                // Access is granted at once; the deferred scanner checks the file
                                // later, and its verdict arrives through OnFileScanCompleted.
                                case TypeOfCall.Execute:
                                    {
                                        var moderatorResult =
                                            ModeratorCheckRansomwareScanItem(ransomwareProcessItem);
                                        if (moderatorResult == RansomwareScanModeratorResult.Include)
                                        {
                                            ScanProcessForRansomware(ransomwareProcessItem);
                                        }

                                        var itemTmp = scanItem with
                                        {
                                            ScannerCallType = ScannerCallType.DeferScanOnClose
                                        };
                                        NotNullArg(_deferredFileScanner, nameof(_deferredFileScanner))
                                            .ScanFile(itemTmp, out var scanTask);

                                        if (moderatorResult == RansomwareScanModeratorResult.Exclude)
                                        {
                                            // A faulted scan or a completed clean scan leads to
                                            // ransomware analysis; a canceled scan or a malware
                                            // result does not. The continuation goes through
                                            // NoFreeze, so it does nothing once scanning is
                                            // disabled.
                                            scanTask.ContinueWith(task =>
                                                {
                                                    if (task.IsFaulted || !task.IsCanceled && !task.Result.IsMalware)
                                                    {
                                                        NoFreeze(() => ScanProcessForRansomware(ransomwareProcessItem));
                                                    }
                                                },
                                                TaskScheduler.Default);
                                        }

                                        return (int)ScanResult.AccessGranted;
                                    }
                                // Every write that passes the whitelist goes to ransomware
                                // analysis, whatever the moderator says, and is always granted.
                                case TypeOfCall.Write:
                                    ScanProcessForRansomware(ransomwareProcessItem);
                                    return (int)ScanResult.AccessGranted;
                                default:
                                    // An unknown call type throws here; if that exception
                                    // propagates out of the guard, the outer catch grants access.
                                    throw new NotImplementedException($"{e.CallType} is not supported");
                            }
                        }
                        finally
                        {
                            // Logged on every exit path, including early returns and exceptions,
                            // with the elapsed time for this callback id.
                            _logger.LogTrace("{CallbackId}: exit - {Params}, elapsed {Time}",
                                callbackId,
                                e,
                                stopwatch.Elapsed);
                        }
                    }, (int)ScanResult.AccessGranted),
                _scanSettings.CallbackTimeout);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex,
                "Fail to process oas driver event. Please report a bug to technology@vendor.example.");
            ExceptionPolicy.ReportException(ex);
            return (int)ScanResult.AccessGranted;
        }
    }

    /// <summary>
    /// Maps the priority answer as follows: true gives Include, false gives Exclude, and null gives
    /// Default because no ransomware scanner exists.
    /// </summary>
    private RansomwareScanModeratorResult ModeratorCheckRansomwareScanItem(RansomwareScanItem item)
    {
        var scanModeratorResult = _ransomwareScanner?.GetIsPriorityScanItem(item) switch
        {
            true => RansomwareScanModeratorResult.Include,
            false => RansomwareScanModeratorResult.Exclude,
            null => RansomwareScanModeratorResult.Default
        };

        // The check skips building the structured log entry when Debug is off.
        if (_logger.IsEnabled(LogLevel.Debug))
        {
            _logger.LogDebug("ModeratorCheckResult {ScanModeratorResult} on {@Item}", scanModeratorResult, item);
        }

        return scanModeratorResult;
    }

    /// <summary>
    /// With no ransomware scanner it returns without raising ScanProcessForRansomwareStarted; once
    /// past that check, the finally block always raises it.
    /// </summary>
    private void ScanProcessForRansomware(RansomwareScanItem item)
    {
        if (_ransomwareScanner == null)
        {
            return;
        }

        try
        {
            // When the directory cannot be found, the error is logged and the process name is used
            // as received.
            var linuxPath = default(string);
            try
            {
                linuxPath = _logicalPathResolver.GetLogicalPath(item.ProcessName);
            }
            catch (DirectoryNotFoundException)
            {
                _logger.LogError("We couldn't find the directory pointed at {Path}", item.ProcessName);
            }
            // linuxPath may still be null
            if (linuxPath != null)
            {
                linuxPath = LongPathHelper.GetWin32LongPath(linuxPath);
                // A whitelisted process is not analyzed, but the finally block still raises the
                // started event for it.
                if (_whitelist.Value.IsWhitelisted(linuxPath))
                {
                    _logger.LogDebug("Skipped by whitelist - {CallbackParams}", linuxPath);
                    return;
                }

                // The item is replaced so that both ScanProcess and the event receive the resolved
                // long path.
                item = item with { ProcessName = linuxPath };
            }

            _ransomwareScanner.ScanProcess(item);
        }
        finally
        {
            ScanProcessForRansomwareStarted?.Invoke(this, ValueEventArgs.Create(item));
        }
    }

    private void StartCore()
    {
        // Both guards reject a second start while components still exist. If a later step fails,
        // Enable calls Disable, whose StopCore clears them.
        if (_workerTasks is not null)
        {
            throw new InvalidOperationException("Worker tasks is already running.");
        }
        _workerTasks = new TaskPool();

        if (_freezeGuard is not null)
        {
            throw new InvalidOperationException("_freezeGuard is already created");
        }
        _freezeGuard = _freezeGuardFactory.CreateTransient();

        // Components start in this order; the ransomware scanner starts only when EnableRansomware
        // is set and is logged as skipped otherwise.
        TryStartExecutable(nameof(_fileRescanner), true, StartRansomwareScannerFileRescanner);
        TryStartExecutable(nameof(_deferredFileScanner), true, StartDeferredFileScanner);
        TryStartExecutable(nameof(_immediateFileScanner), true, StartImmediateFileScanner);
        TryStartExecutable(nameof(_ransomwareScanner), _scanSettings.EnableRansomware,
            StartRansomwareScanner);
    }

    private void StopCore()
    {
        // Stops run in the same order as the starts. Each one accepts a null field, so a partially
        // completed start can be torn down.
        TryStopExecutable(nameof(_fileRescanner), StopRansomwareScannerFileRescanner);
        TryStopExecutable(nameof(_deferredFileScanner), StopDeferredFileScanner);
        TryStopExecutable(nameof(_immediateFileScanner), StopImmediateFileScanner);
        TryStopExecutable(nameof(_ransomwareScanner), StopRansomwareScanner);

        _workerTasks?.Dispose();
        _workerTasks = null;

        _freezeGuard?.Dispose();
        _freezeGuard = null;

        // Moderator state is cleared on every stop, so a later Enable starts with an empty
        // moderator.
        _scanModerator.ClearAll();
    }

    /// <summary>
    /// Runs the action only when the condition holds and logs either the start or the skip by name.
    /// </summary>
    private void TryStartExecutable(string name, bool condition, Action action)
    {
        if (condition)
        {
            action();
            _logger.LogInformation("{Name} is started", name);
        }
        else
        {
            _logger.LogWarning("{Name} skipped", name);
        }
    }

    /// <summary>
    /// Always runs the action; an exception from it prevents the log line and escapes to StopCore's
    /// caller.
    /// </summary>
    private void TryStopExecutable(string name, Action action)
    {
        action();
        _logger.LogInformation("{Name} is stopped", name);
    }

    [SecurityCritical]
    private void HandleExceptionInfo(ExceptionInfo info)
    {
        // The worst situation from the point of view of preserving the data integrity,
        // when the app has crashed. This line serves to finish all kernel callbacks,
        // initiated by the application, and free unmanaged memory, allocated for this purposes.
        // Explorer will either proceed with the scanning or eventually kill the process.
        if (info.Path == ExceptionPath.Unhandled)
        {
            try
            {
                _logger.LogInformation("Trying to uninitialize the driver");
                // Errors are logged and not rethrown, and neither State nor _driverInitialized is
                // updated here.
                _service.Uninitialize();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to uninitialize the driver - {Exception}", ex);
            }
        }
    }

    /// <summary>
    /// Each Start method throws if its field is already set, then creates a transient instance and
    /// subscribes to its events where it has any.
    /// </summary>
    private void StartRansomwareScannerFileRescanner()
    {
        if (_fileRescanner is not null)
            throw new InvalidOperationException("_fileRescanner is already set");

        // The rescanner's RescanFile requests return through OnFileRescan into the deferred
        // scanner.
        _fileRescanner = _fileRescannerFactory.CreateTransient();

        _fileRescanner.RescanFile += OnFileRescan;
    }


    private void StartDeferredFileScanner()
    {
        if (_deferredFileScanner is not null)
            throw new InvalidOperationException("_deferredFileScanner is already initialized");

        _deferredFileScanner = _deferredFileScannerFactory.CreateTransient();

        _deferredFileScanner.FileScanCompleted += OnFileScanCompleted;
    }


    private void StartImmediateFileScanner()
    {
        if (_immediateFileScanner is not null)
            throw new InvalidOperationException("_immediateFileScanner is already initialized");

        _immediateFileScanner = _immediateFileScannerFactory.CreateTransient();
    }

    private void StartRansomwareScanner()
    {
        if (_ransomwareScanner is not null)
            throw new InvalidOperationException("_ransomwareScanner is already initialized");

        _ransomwareScanner = _ransomwareScannerFactory.CreateTransient();

        _ransomwareScanner.NeedTerminateDetected += OnNeedTerminateDetected;

        _ransomwareScanner.NeedQuarantineDetected += OnNeedQuarantineDetected;
    }

    /// <summary>
    /// Each Stop method disposes the component, removes its handlers and sets the field to null, so
    /// a later StartCore can create it again.
    /// </summary>
    private void StopRansomwareScannerFileRescanner()
    {
        if (_fileRescanner != null)
        {
            _fileRescanner.Dispose();
            _fileRescanner.RescanFile -= OnFileRescan;
            _fileRescanner = null;
        }
    }

    private void StopDeferredFileScanner()
    {
        if (_deferredFileScanner != null)
        {
            _deferredFileScanner.Dispose();
            _deferredFileScanner.FileScanCompleted -= OnFileScanCompleted;
            _deferredFileScanner = null;
        }
    }

    private void StopImmediateFileScanner()
    {
        if (_immediateFileScanner != null)
        {
            _immediateFileScanner.Dispose();
            _immediateFileScanner = null;
        }
    }

    private void StopRansomwareScanner()
    {
        if (_ransomwareScanner != null)
        {
            _ransomwareScanner.Dispose();
            _ransomwareScanner.NeedTerminateDetected -= OnNeedTerminateDetected;
            _ransomwareScanner.NeedQuarantineDetected -= OnNeedQuarantineDetected;
            _ransomwareScanner = null;
        }
    }

    /// <summary>
    /// Closes the rescan loop: a Skipped or Ignored result is queued in ScanCompleteProcess, comes
    /// back here, and is scanned again by the deferred scanner. It does nothing once scanning is no
    /// longer Enabled.
    /// </summary>
    private void OnFileRescan(object? sender, ValueEventArgs<FileScanItem> e)
    {
        NoFreeze(() =>
        {
            NotNullArg(_deferredFileScanner, nameof(_deferredFileScanner)).ScanFile(e.Value, out _);
        });
    }

    // Callback from the deferred scan manager, the current thread is a queue's thread
    private void OnFileScanCompleted(object? sender, FileScanResultEventArgs e)
    {
        // Deferred results go to the result handler first; then ScanCompleteProcess decides
        // whether the file should be rescanned.
        HandleScanResultCore(e.ScanResult);
        ScanCompleteProcess(e);
    }

    private void HandleScanResultCore(FileScanResult result)
    {
        // Handling runs asynchronously, so the driver callback is not held up. The pool keeps the
        // task, and NotNullArg throws once StopCore has cleared the pool.
        var task = _scanResultHandler.HandleFileScanResultAsync(_scannerContext, result);
        NotNullArg(_workerTasks, nameof(_workerTasks)).AddTask(task);
    }

    private void OnNeedTerminateDetected(object? sender, RansomwareScannerNeedTerminateDetectedEventArgs e)
    {
        // if termination succeeded, fire event
        if (_processTerminator.TerminateProcess(e.ProcessId))
        {
            // The event is raised only when TerminateProcess returns true; a failed termination is
            // silent here.
            ProcessTerminated.SafeInvoke(
                this,
                new ProcessTerminatedEventArgs(e.ThreatId, e.ProcessName));
        }
    }

    private void OnNeedQuarantineDetected(object? sender, RansomwareScannerNeedQuarantineDetectedEventArgs e)
    {
        // Quarantine goes through the same result handler and worker pool as file results, keyed
        // by the threat id.
        var task = _scanResultHandler.HandleRansomwareScanResultAsync(_scannerContext, e.ThreatId, e.ScanResult);
        NotNullArg(_workerTasks, nameof(_workerTasks)).AddTask(task);
    }

    /// <summary>
    /// Reached through _scannerContext whenever the result handler reports a threat; it re-raises
    /// the threat as this object's ThreatDetected event.
    /// </summary>
    private void ThreatDetectedHandler(Guid scanId, AvFileInfo fileInfo,
        IReadOnlyCollection<AvMalwareInfo> malwareInfos)
    {
        ThreatDetected.SafeInvoke(this, new Calvotor.Abstractions.Scanner.ThreatDetectedEventArgs(scanId, fileInfo, malwareInfos));
    }

    private void ScanCompleteProcess(FileScanResultEventArgs e)
    {
        var result = e.ScanResult.ScanResult;
        // Only these two outcomes are queued for another try; every other result ends processing
        // for that file.
        if (result is Calvotor.Aura.Communicator.Communication.Models.ScanFileResult.Skipped or Calvotor.Aura.Communicator.Communication.Models.ScanFileResult.Ignored)
        {
            NoFreeze(() =>
            {
                NotNullArg(_fileRescanner, nameof(_fileRescanner)).AddFile(e.File);
            });
        }
    }

    /// <summary>
    /// Many callbacks can hold the read lock at the same time, but a state change waits for all of
    /// them. While not Enabled it returns resultOnError without calling the action; for example,
    /// after Disable has set Disabling, a driver callback receives AccessGranted.
    /// </summary>
    private T NoFreeze<T>(Func<T> action, T? resultOnError = default)
    {
        _lockEvent.EnterReadLock();
        try
        {
            return State != AvOnAccessScanState.Enabled ? resultOnError : action();
        }
        finally
        {
            _lockEvent.ExitReadLock();
        }
    }

    /// <summary>
    /// Wraps an Action as a function returning Void and discards the result; the action is skipped
    /// whenever scanning is not Enabled.
    /// </summary>
    private void NoFreeze(Action action)
    {
        NoFreeze<Foundation.Common.Threading.Void>(() =>
        {
            action();
            return default;
        });
    }

    /// <summary>
    /// Default means no ransomware scanner exists, so the process is never analyzed.
    /// </summary>
    private enum RansomwareScanModeratorResult
    {
        Default = 0,
        Include = 1,
        Exclude = 2
    }

    internal class NoneSymlinkResolver : ISymlinkResolver
    {
        /// <summary>
        /// Always reports that no link was resolved and hands back the input path as the target.
        /// </summary>
        public bool TryResolve(string filePath, out string? target)
        {
            target = filePath;
            return false;
        }
    }
}
