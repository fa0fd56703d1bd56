/*
 * Keeps the on-demand scan's pause state in step with a feature's enabled flag. Initialize
 * subscribes OnFeatureChanged to the feature manager, and Dispose detaches it, cancels pending
 * waits and tears down the task pool. SynchronizeScanStateAsync does its work under an async lock.
 * A disabled feature pauses a running scan with the Auth reason. An enabled feature first waits
 * for the engine manager to report EngineState.Disabled, then resumes the scan only if the
 * application paused it for that same Auth reason.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Calvotor.Abstractions.Engine;
using Calvotor.Abstractions.OnDemandScan;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Threading;
using Foundation.Composition;
using Foundation.Sdk.Features;
using Nito.AsyncEx;
using Suite.Common.Av;

namespace Suite.Service.Av.Internal
{


internal sealed partial class AuthStateToScanStateSynchronizer : IContainerScopeService, IDisposable
{
    private readonly IOnDemandScanStateProvider _onDemandScanStateProvider;
    private readonly IFeatureManager _featureManager;
    private readonly IScanControls _scanControls;
    private readonly IOnDemandScanMetadata _scanMetadata;
    private readonly IEngineManager _engineManager;
    /// <summary>
    /// Serializes synchronizations so a pause and a resume from quickly toggled events never
    /// interleave; each one reads the scan state only after the previous one finishes.
    /// </summary>
    private readonly AsyncLock _lock = new AsyncLock();
    private readonly TaskPool _taskPool = new TaskPool();
    /// <summary>
    /// Cancelled on Dispose so a synchronization still waiting on the engine state ends instead of
    /// blocking.
    /// </summary>
    private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
    private readonly object _disposeSync = new();
    private bool _disposed;

    public AuthStateToScanStateSynchronizer(
        IOnDemandScanStateProvider onDemandScanStateProvider,
        IScanControls scanControls,
        IOnDemandScanMetadata scanMetadata,
        IFeatureManager featureManager,
        IEngineManager engineManager)
    {
        Check.NotNull(featureManager, nameof(featureManager));
        Check.NotNull(onDemandScanStateProvider, nameof(onDemandScanStateProvider));
        Check.NotNull(scanControls, nameof(scanControls));
        Check.NotNull(scanMetadata, nameof(scanMetadata));
        Check.NotNull(engineManager, nameof(engineManager));

        _onDemandScanStateProvider = onDemandScanStateProvider;
        _scanControls = scanControls;
        _scanMetadata = scanMetadata;
        _featureManager = featureManager;
        _engineManager = engineManager;
    }

    public void Initialize()
    {
        _featureManager.FeatureChanged += OnFeatureChanged;
    }

    public void Dispose()
    {
        lock (_disposeSync)
        {
            // The check runs inside the lock on _disposeSync, so concurrent or repeated Dispose
            // calls tear everything down only once.
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            _featureManager.FeatureChanged -= OnFeatureChanged;

            // Cancel must come before the token source is disposed, because cancelling a disposed
            // source throws ObjectDisposedException.
            _cancellationTokenSource.Cancel();
            _taskPool.Dispose();
            _cancellationTokenSource.Dispose();
        }
    }

    private async Task SynchronizeScanStateAsync(FeatureChangedEventArgs e)
    {
        using (await _lock.LockAsync().ConfigureAwait(false))
        {
            if (e.IsFeatureEnabled)
            {
                await _engineManager
                    .WaitStateAsync(EngineState.Disabled, _cancellationTokenSource.Token)
                    .ConfigureAwait(false);

                // Both conditions are needed: a scan in another state, or one paused for a reason
                // other than Auth, stays as it is, so only an Auth pause is undone.
                if (_onDemandScanStateProvider.State == AvOnDemandScanState.PausedApplication
                    && _scanMetadata.PauseMetadata.Reason == AntivirusReason.Auth)
                {
                    await _scanControls
                        .ResumeScanAsync(new ScanActionMetadata(AntivirusReason.Auth))
                        .ConfigureAwait(false);
                }
            }
            else
            {
                // Only a running scan is paused; an idle or already paused scan is left alone, so
                // repeated disable events change nothing.
                if (_onDemandScanStateProvider.State == AvOnDemandScanState.Running)
                {
                    await _scanControls
                        .PauseScanAsync(new ScanActionMetadata(AntivirusReason.Auth))
                        .ConfigureAwait(false);
                }
            }
        }
    }
}
}
