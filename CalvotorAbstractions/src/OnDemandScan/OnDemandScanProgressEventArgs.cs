/*
 * Event data for on-demand scan progress: a percentage, counts of scanned items and threats, and
 * two file names.
 */
using Foundation.Common;
using j3AmrhgkCleVTGdEwA;
using SG9KiyIbtdgGDf12qr;

namespace Calvotor.Abstractions.OnDemandScan;

public class OnDemandScanProgressEventArgs : EventArgs
{
	public Percentage Progress { get; }

	public string LastScannedFile { get; }

	public string OneOfScanningFile { get; }

	public long Scanned { get; }

	public long Threats { get; }

	public OnDemandScanProgressEventArgs(Percentage progress, long scanned, long threats, string lastScannedFile,
		string oneOfScanningFile)
	{
		TKW1L3mlUyvXmg29jA.BHFHGJKKHMOPEFEGOJPLKNMNNFBEBMLDHOKG();
		Progress = progress;
		LastScannedFile = lastScannedFile;
		OneOfScanningFile = oneOfScanningFile;
		// Both counts go through Check.InRange with bounds 0 and long.MaxValue, so a negative
		// count fails there; the file name arguments get no check here and may be stored as null.
		Scanned = Foundation.Annotations.Check.InRange(ref scanned, z2jc63fLkugS1X8Q9N.tE1kD1vbB(-1745569053 ^ -1745567795), 0L, long.MaxValue);
		Threats = Foundation.Annotations.Check.InRange(ref threats, z2jc63fLkugS1X8Q9N.tE1kD1vbB(unchecked(-1691824449 << 6) ^ -902583350), 0L, long.MaxValue);
	}
}
