using System;

namespace Calvotor.Abstractions.OnDemandScan
{
  /// <summary> Represents event data on process paused </summary>
  public sealed class OnDemandScanPausedEventArgs : EventArgs
  {
    /// <summary>
    /// Only the pause moment is carried; progress at pause time is not part of this event.
    /// </summary>
    private readonly DateTimeOffset m_pausedAt;

    /// <summary> Instantiates <see cref="OnDemandScanPausedEventArgs"/> </summary>
    public OnDemandScanPausedEventArgs(DateTimeOffset pausedAt)
    {
      m_pausedAt = pausedAt;
    }

    /// <summary> Timestamp when paused </summary>
    public DateTimeOffset PausedAt => m_pausedAt;
  }
}
