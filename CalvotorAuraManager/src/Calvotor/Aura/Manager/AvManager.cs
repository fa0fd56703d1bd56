/*
 * Brings up the antivirus stack once its prerequisites are installed, and tears it down in
 * reverse. Start, stop and dispose take one async lock and move a small state machine through
 * Idle, Started and Disposed. The real work runs as tasks on a queue: waiting for driver and
 * engine installation, starting the engine manager and updater, the on-access manager and the USB
 * scanner. Installation-change events queue a fresh initialization or uninitialization while
 * started, and each queued task checks its cancellation token between steps.
 */
using Calvotor.Abstractions;
using Calvotor.Abstractions.Engine;
using Calvotor.Aura.Manager.Engine;
using Calvotor.Aura.Manager.State;
using Calvotor.Aura.Manager.Update.EngineUpdater;
using Calvotor.Common;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Diagnostics;
using Foundation.Common.Threading;
using Foundation.Errors;
using Foundation.Sdk.Features;
using Microsoft.Extensions.Logging;
using Nito.AsyncEx;
using System;
using System.Linq;
using System.Runtime;
using System.Threading;
using System.Threading.Tasks;
using Calvotor.Aura.UsbManager;
using Foundation.Bcl;
using Suite.Common.Av.Configuration;

namespace Calvotor.Aura.Manager;

internal partial class AvManager : IAvLauncher, IDisposable, IAsyncDisposable
{
    #region Constants And Fields

    /// <summary>
    /// The logger.
    /// </summary>
    private readonly ILogger _logger;

    /// <summary>
    /// Driver installation state gates initialization, and its change event re-queues init or
    /// uninit while the manager is started.
    /// </summary>
    private readonly IDriversInstallationProvider _driverInstallationStateProvider;

    /// <summary>
    /// Engine installation state is the second gate, checked after the driver one, and its change
    /// event also re-queues work.
    /// </summary>
    private readonly IEngineInstallationProvider _engineInstallationStateProvider;

    private readonly IOnAccessEngineManagerInternal _onAccessEngineManager;

    private readonly IEngineManagerInternal _engineManager;

    private readonly IUSBScanManagerInternal _usbScanManager;

    private readonly IFeatureManager _featureManager;

    private readonly IAuraEngineUpdaterSwitch _engineUpdaterSwitch;

    /// <summary>
    /// Built with CreateCancelPrevious, and every queued method checks its token between steps and
    /// treats cancellation as a normal, trace-logged outcome.
    /// </summary>
    private readonly ITaskQueue _taskQueue;

    /// <summary>
    /// Produced as an out value when the queue is created, and disposed only in DisposeAsync after
    /// any stop has finished.
    /// </summary>
    private readonly ITaskQueueOwnershipToken _taskQueueOwnerToken;

    /// <summary>
    /// Serializes StartAsync, StopAsync and DisposeAsync so state checks and event (un)subscription
    /// never interleave, but it does not cover work already running on the task queue.
    /// </summary>
    private readonly AsyncLock _initializationStopLock;

    /// <summary>
    /// Idle to Started on start, back to Idle on stop, and Disposed is terminal.
    /// </summary>
    private ManagerState _state = ManagerState.Idle;
    #endregion

    #region Constructors and Destructors

    public AvManager(
        ILogger<AvManager> logger,
        IDriversInstallationProvider driverInstallationStateProvider,
        IEngineInstallationProvider engineInstallationStateProvider,
        IOnAccessEngineManagerInternal onAccessEngineManager,
        IUSBScanManagerInternal usbScanManager,
        IEngineManagerInternal engineManager,
        IFeatureManager featureManager,
        IAuraEngineUpdaterSwitch engineUpdaterSwitch)
    {
        _initializationStopLock = new AsyncLock();
        Check.NotNull(logger, nameof(logger));
        Check.NotNull(driverInstallationStateProvider, nameof(driverInstallationStateProvider));
        Check.NotNull(engineInstallationStateProvider, nameof(engineInstallationStateProvider));
        Check.NotNull(onAccessEngineManager, nameof(onAccessEngineManager));
        Check.NotNull(engineManager, nameof(engineManager));
        Check.NotNull(featureManager, nameof(featureManager));
        Check.NotNull(engineUpdaterSwitch, nameof(engineUpdaterSwitch));
        Check.NotNull(usbScanManager, nameof(usbScanManager));
        _logger = logger;
        _driverInstallationStateProvider = driverInstallationStateProvider;
        _engineInstallationStateProvider = engineInstallationStateProvider;
        _onAccessEngineManager = onAccessEngineManager;
        _engineManager = engineManager;
        _featureManager = featureManager;
        _engineUpdaterSwitch = engineUpdaterSwitch;
        _usbScanManager = usbScanManager;
        // The out argument assigns the readonly owner token in the same statement that creates the
        // queue.
        _taskQueue = TaskQueueFactory.CreateWithLogging(nameof(AvManager)).CreateCancelPrevious(out _taskQueueOwnerToken);
    }

    #endregion

    /// <summary>
    /// Only the lifecycle seen by the public methods, not whether the antivirus stack actually
    /// finished initializing.
    /// </summary>
    private enum ManagerState
    {
        Idle = 0,
        Started = 1,
        Disposed = 2
    }

    #region Public Methods and Operators

    public void Dispose()
    {
        // Blocks the calling thread until the asynchronous dispose, including any stop it
        // triggers, has completed.
        DisposeAsync().AsTask().GetAwaiter().GetResult();
    }

    public async ValueTask DisposeAsync()
    {
        using (await _initializationStopLock.LockAsync().ConfigureAwait(false))
        {
            // A second dispose returns here, so repeated Dispose or DisposeAsync calls are
            // harmless.
            if (State == ManagerState.Disposed)
            {
                return;
            }
            // An Idle manager has nothing to stop and goes straight to releasing the queue.
            if (State == ManagerState.Started)
            {
                await StopInternalAsync().ConfigureAwait(false);
            }
            // Runs after StopInternalAsync has awaited the uninitialization task, so teardown is
            // not cut off by disposing the queue.
            await _taskQueueOwnerToken.DisposeAsync().ConfigureAwait(false);
            State = ManagerState.Disposed;
        }
    }

    public async Task StartAsync()
    {
        using (await _initializationStopLock.LockAsync().ConfigureAwait(false))
        {
            // Starting is allowed only from Idle, so a stopped manager can restart, a started one
            // throws InvalidOperationException and a disposed one throws ObjectDisposedException.
            EnsureState(ManagerState.Idle);
            _logger.LogTrace("Starting");
            // Handlers are attached before initialization is queued, so installation changes from
            // here on queue their own init or uninit.
            _engineInstallationStateProvider.InstallationStateChanged += HandleEngineInstallationStateChanged;
            _driverInstallationStateProvider.InstallationStateChanged += HandleDriverInstallationStateChanged;
            _featureManager.FeatureChanged += HandleFeatureManagerOnFeatureChanged;
            // The queued task is not awaited, so StartAsync returns as soon as initialization is
            // queued, even if it then waits a long time for installations.
            _taskQueue
                .WithOperationName($"{nameof(AvManager)}: {nameof(StartAsync)}")
                .Enqueue(InitializeInternalAsync);
            // Started means initialization was requested, not that it completed.
            State = ManagerState.Started;
        }
    }

    public async Task StopAsync()
    {
        using (await _initializationStopLock.LockAsync().ConfigureAwait(false))
        {
            // Calling this while Idle throws through the state check in StopInternalAsync.
            await StopInternalAsync().ConfigureAwait(false);
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Gets or sets the state.
    /// </summary>
    private ManagerState State
    {
        set
        {
            // Setting the same state again neither writes nor logs.
            if (_state != value)
            {
                ManagerState oldState = _state;
                _state = value;
                _logger.LogDebug("State changed: {OldState} -> {NewState}", oldState, value);
            }
        }
        get => _state;
    }

    private async Task StopInternalAsync()
    {
        EnsureState(ManagerState.Started);
        _logger.LogTrace("Stopping");
        // Handlers are removed before uninitialization is queued so a late installation event
        // cannot queue another init after the stop.
        _engineInstallationStateProvider.InstallationStateChanged -= HandleEngineInstallationStateChanged;
        _driverInstallationStateProvider.InstallationStateChanged -= HandleDriverInstallationStateChanged;
        _featureManager.FeatureChanged -= HandleFeatureManagerOnFeatureChanged;
        // Unlike start, the task returned by Enqueue is awaited, so StopAsync returns only after
        // the uninitialization task finishes.
        await _taskQueue
            .WithOperationName($"{nameof(AvManager)}: {nameof(StopAsync)}")
            .Enqueue(UninitializeInternalAsync)
            .ConfigureAwait(false);
        State = ManagerState.Idle;
    }

    /// <summary>
    /// AVManager initialization
    /// </summary>
    private async Task InitializeInternalAsync(CancellationToken token)
    {
        _logger.LogTrace("Executing {TaskName}", nameof(InitializeInternalAsync));
        try
        {
            // Cancellation is observed only between steps, so a run stopped midway leaves the
            // steps it has already done in place.
            token.ThrowIfCancellationRequested();
            _logger.LogTrace("Waiting for driver installation");
            await WaitForDriverInstallationAsync(token).ConfigureAwait(false);
            _logger.LogTrace("Driver is installed");
            token.ThrowIfCancellationRequested();
            _logger.LogTrace("Waiting for engine installation");
            await WaitForEngineInstallationAsync(token).ConfigureAwait(false);
            _logger.LogTrace("Engine is installed");
            token.ThrowIfCancellationRequested();
            // Must come before InitializeAv, which skips the on-access manager unless the engine
            // manager reports Initialized.
            await InitializeEngineUpdaterAsync().ConfigureAwait(false);
            token.ThrowIfCancellationRequested();
            InitializeAv();
            token.ThrowIfCancellationRequested();
            // Runs even when InitializeAv skipped the on-access manager because the engine was not
            // initialized or the AV feature was off.
            _usbScanManager.InitializeUSBScanner();
        }
        catch (OperationCanceledException)
        {
            _logger.LogTrace("{InitializationTaskName}: operation cancelled", nameof(InitializeInternalAsync));
        }
        catch (Exception ex)
        {
            // Other failures are logged and reported but not rethrown, so the queued task still
            // completes and an awaiting StopAsync does not see them.
            _logger.LogError(ex, "Initializing AV error");
            ExceptionPolicy.ReportException(ex);
        }
    }


    /// <summary>
    /// AVManager uninitialization
    /// </summary>
    private async Task UninitializeInternalAsync(CancellationToken token)
    {
        _logger.LogTrace("Executing {TaskName}", nameof(UninitializeInternalAsync));
        try
        {
            token.ThrowIfCancellationRequested();
            // Runs before the engine manager is uninitialized, because UninitializeAv only acts
            // while the engine state is still Initialized.
            UninitializeAv();
            token.ThrowIfCancellationRequested();
            await UninitializeEngineUpdaterAsync().ConfigureAwait(false);
            token.ThrowIfCancellationRequested();
            _usbScanManager.UninitializeUSBScanner();
        }
        catch (OperationCanceledException)
        {
            _logger.LogTrace("{InitializationTaskName}: operation cancelled", nameof(UninitializeInternalAsync));
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error during Uninitializing AV");
            ExceptionPolicy.ReportException(ex);
        }
    }

    private void InitializeAv()
    {
        // Happens when the engine manager's own Initialize did not leave it in the Initialized
        // state.
        if (_engineManager.State != EngineState.Initialized)
        {
            _logger.LogTrace($"{nameof(IEngineManager)} is not initialized, ignoring {nameof(IOnAccessEngineManager)} initialization request");
            return;
        }

        // If AV feature is disabled then ignore on-access manager initialization
        if (!_featureManager.IsFeatureEnabled(AvFeatureKeys.Av))
        {
            // The USB scanner is still initialized afterwards, since only this method returns
            // early.
            _logger.LogTrace($"AV feature is disabled, ignoring {nameof(IOnAccessEngineManager)} initialization request");

            return;
        }

        _logger.LogTrace($"Initializing {nameof(IOnAccessEngineManager)}");
        _onAccessEngineManager.Initialize();
    }

    private void UninitializeAv()
    {
        // Only engine state is checked, not the AV feature, so the on-access manager is
        // uninitialized whenever the engine is up.
        if (_engineManager.State != EngineState.Initialized)
        {
            _logger.LogTrace(
                $"{nameof(IEngineManager)} is not initialized, ignoring {nameof(IOnAccessEngineManager)} uninitialization request");
            return;
        }

        _onAccessEngineManager.Uninitialize();
    }

    private async Task InitializeEngineUpdaterAsync()
    {
        _logger.LogTrace($"Initializing {nameof(IAuraEngineUpdaterSwitch)}");
        // Initializes the engine manager before the updater is enabled, and
        // UninitializeEngineUpdaterAsync undoes the two in the reverse order.
        _engineManager.Initialize();

        // Enable engine updater here till we get switch from configuration service
        await _engineUpdaterSwitch.EnableAsync().ConfigureAwait(false);
    }

    private async Task UninitializeEngineUpdaterAsync()
    {
        _logger.LogTrace($"Uninitializing {nameof(IAuraEngineUpdaterSwitch)}");

        // Disable engine updater here till we get switch from configuration service
        await _engineUpdaterSwitch.DisableAsync().ConfigureAwait(false);

        // Runs after the updater is disabled, the mirror image of InitializeEngineUpdaterAsync.
        _engineManager.Uninitialize();
    }

    private Task WaitForDriverInstallationAsync(CancellationToken token)
    {
        // Passes the target state, a getter for the current state and delegates to attach and
        // detach a change handler, so the helper can watch the provider until Installed or until
        // the token is cancelled.
        return TaskServices.WaitForStateAsync(
            DriverInstallationState.Installed,
            () => _driverInstallationStateProvider.InstallationState,
            handler => _driverInstallationStateProvider.InstallationStateChanged += handler,
            handler => _driverInstallationStateProvider.InstallationStateChanged -= handler,
            token);
    }

    private Task WaitForEngineInstallationAsync(CancellationToken token)
    {
        return TaskServices.WaitForStateAsync(
            EngineInstallationState.Installed,
            () => _engineInstallationStateProvider.InstallationState,
            handler => _engineInstallationStateProvider.InstallationStateChanged += handler,
            handler => _engineInstallationStateProvider.InstallationStateChanged -= handler,
            token);
    }

    /// <summary>
    /// Installed queues the full initialization, which waits on the driver again before touching
    /// the engine, and any other state queues uninitialization.
    /// </summary>
    private void HandleEngineInstallationStateChanged(object sender, EventArgs e)
    {
        EngineInstallationState state = _engineInstallationStateProvider.InstallationState;
        if (state == EngineInstallationState.Installed)
        {
            _taskQueue
                .WithOperationName(
                    $"{nameof(AvManager)}::{nameof(HandleEngineInstallationStateChanged)}: {state}")
                .Enqueue(InitializeInternalAsync);
        }
        else
        {
            _taskQueue
                .WithOperationName(
                    $"{nameof(AvManager)}::{nameof(HandleEngineInstallationStateChanged)}: {state}")
                .Enqueue(UninitializeInternalAsync);
        }
    }

    private void HandleDriverInstallationStateChanged(object sender, EventArgs e)
    {
        DriverInstallationState state = _driverInstallationStateProvider.InstallationState;

        // Same pattern as the engine handler, so losing either installation tears the stack down
        // and regaining it re-runs the whole sequence.
        if (state == DriverInstallationState.Installed)
        {
            _taskQueue
                .WithOperationName(
                    $"{nameof(AvManager)}::{nameof(HandleDriverInstallationStateChanged)}: {state}")
                .Enqueue(InitializeInternalAsync);
        }
        else
        {
            _taskQueue
                .WithOperationName(
                    $"{nameof(AvManager)}::{nameof(HandleDriverInstallationStateChanged)}: {state}")
                .Enqueue(UninitializeInternalAsync);
        }
    }

    /// <summary>
    /// A disposed manager gets ObjectDisposedException, and any other mismatch, such as starting
    /// twice, gets InvalidOperationException naming both states.
    /// </summary>
    private void EnsureState(ManagerState state)
    {
        if (State != state)
        {
            if (State == ManagerState.Disposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            throw new InvalidOperationException($"Expected '{state}' state but actual '{State}'");
        }
    }
    #endregion
}
