/*
 * Event data for a resumed on-demand scan: when it resumed and how long it had been paused.
 */
using j3AmrhgkCleVTGdEwA;

namespace Calvotor.Abstractions.OnDemandScan;

public sealed class OnDemandScanResumedEventArgs : EventArgs
{
	public DateTimeOffset ResumedAt { get; }

	public TimeSpan PauseDuration { get; }

	public OnDemandScanResumedEventArgs(DateTimeOffset resumedAt, TimeSpan pauseDuration)
	{
		TKW1L3mlUyvXmg29jA.BHFHGJKKHMOPEFEGOJPLKNMNNFBEBMLDHOKG();
		ResumedAt = resumedAt;
		PauseDuration = pauseDuration;
	}
}
