/*
 * Event data for a started on-demand scan: its start time and the paths being scanned.
 */
using System.Collections.Immutable;
using j3AmrhgkCleVTGdEwA;
using SG9KiyIbtdgGDf12qr;

namespace Calvotor.Abstractions.OnDemandScan;

public sealed class OnDemandScanStartedEventArgs : EventArgs
{
	public DateTimeOffset StartedAt { get; }

	public IImmutableList<string> Paths { get; }

	public OnDemandScanStartedEventArgs(DateTimeOffset startedAt, string[] paths)
	{
		TKW1L3mlUyvXmg29jA.BHFHGJKKHMOPEFEGOJPLKNMNNFBEBMLDHOKG();
		StartedAt = startedAt;
		// After the null check the array is copied into an immutable array, so later changes to
		// the caller's array do not show in Paths.
		Paths = Foundation.Annotations.Check.NotNull(paths, z2jc63fLkugS1X8Q9N.tE1kD1vbB(-1934150448 ^ -1934151280)).ToImmutableArray();
	}
}
