using System;

namespace Calvotor.Abstractions.OnDemandScan;

/// <summary>
/// Raises one event for each on-demand scan step, from Starting and Started through
/// ProgressChanged, Paused and Resumed to Completed or Canceled; Completed and Canceled share
/// OnDemandScanDetailsEventArgs, and Starting alone carries no data.
/// </summary>
public interface IOnDemandScanEvents
{
    #region Events

    event EventHandler<OnDemandScanDetailsEventArgs> Canceled;

    event EventHandler<OnDemandScanDetailsEventArgs> Completed;

    event EventHandler<OnDemandScanPausedEventArgs> Paused;

    event EventHandler<OnDemandScanProgressEventArgs> ProgressChanged;

    event EventHandler<OnDemandScanResumedEventArgs> Resumed;

    event EventHandler Starting;

    event EventHandler<OnDemandScanStartedEventArgs> Started;

    #endregion
}
