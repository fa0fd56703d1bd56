/*
 * Serializable record of when on-access scanning was paused and when it resumes, with a shared
 * Empty instance and deconstruction into both times.
 */
using System.Runtime.Serialization;
using j3AmrhgkCleVTGdEwA;

namespace Calvotor.Abstractions.OnAccessScan;

[Serializable]
[DataContract]
public record AvOnAccessScanPausedInfo
{
	/// <summary>
	/// Built by the static constructor with both times left at default(DateTimeOffset).
	/// </summary>
	public static readonly AvOnAccessScanPausedInfo Empty;

	[DataMember]
	public DateTimeOffset PausedAt { get; init; }

	[DataMember]
	public DateTimeOffset ResumeAt { get; init; }

	public AvOnAccessScanPausedInfo()
	{
		TKW1L3mlUyvXmg29jA.BHFHGJKKHMOPEFEGOJPLKNMNNFBEBMLDHOKG();
	}

	/// <summary>
	/// Allows var (pausedAt, resumeAt) = info;
	/// </summary>
	public void Deconstruct(out DateTimeOffset pausedAt, out DateTimeOffset resumeAt)
	{
		pausedAt = PausedAt;
		resumeAt = ResumeAt;
	}

	static AvOnAccessScanPausedInfo()
	{
		TKW1L3mlUyvXmg29jA.BHFHGJKKHMOPEFEGOJPLKNMNNFBEBMLDHOKG();
		Empty = new AvOnAccessScanPausedInfo();
	}
}
