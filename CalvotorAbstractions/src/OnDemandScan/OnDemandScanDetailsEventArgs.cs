/*
 * Immutable scan event data that adds a finish time and a duration to the progress figures held by
 * the base class.
 */
using System;
using Foundation.Common;

namespace Calvotor.Abstractions.OnDemandScan
{
  public sealed class OnDemandScanDetailsEventArgs : OnDemandScanProgressEventArgs
  {
    private readonly DateTimeOffset m_finishedAt;
    private readonly TimeSpan m_duration;

    /// <summary>
    /// Progress, counts and file names pass to the base class; only the two timing values are
    /// stored here.
    /// </summary>
    public OnDemandScanDetailsEventArgs(Percentage progress, Int64 scanned, Int64 threats, DateTimeOffset finishedAt, TimeSpan duration, String lastScannedFile, String oneOfScanningFile)
      : base(progress, scanned, threats, lastScannedFile, oneOfScanningFile)
    {
      m_finishedAt = finishedAt;
      m_duration = duration;
    }

    public DateTimeOffset FinishedAt => m_finishedAt;

    public TimeSpan Duration => m_duration;
  }
}
