using j3AmrhgkCleVTGdEwA;

namespace Calvotor.Abstractions.OnAccessScan;

[Serializable]
public record AvOnAccessScanPausedInfo
{
	/// <summary>
	/// Shared instance whose PausedAt and ResumeAt both hold default(DateTimeOffset).
	/// </summary>
	public static readonly AvOnAccessScanPausedInfo Empty;

	public DateTimeOffset PausedAt { get; init; }

	public DateTimeOffset ResumeAt { get; init; }

	public AvOnAccessScanPausedInfo()
	{
		TKW1L3mlUyvXmg29jA.BHFHGJKKHMOPEFEGOJPLKNMNNFBEBMLDHOKG();
	}

	static AvOnAccessScanPausedInfo()
	{
		TKW1L3mlUyvXmg29jA.BHFHGJKKHMOPEFEGOJPLKNMNNFBEBMLDHOKG();
		Empty = new AvOnAccessScanPausedInfo();
	}
}
