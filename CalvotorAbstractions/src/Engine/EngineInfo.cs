/*
 * Abstract base record for engine details, carrying an optional time of last update.
 */
using j3AmrhgkCleVTGdEwA;

namespace Calvotor.Abstractions.Engine;

public abstract record EngineInfo
{
	public DateTimeOffset? UpdatedAt { get; init; }

	protected EngineInfo()
	{
		TKW1L3mlUyvXmg29jA.BHFHGJKKHMOPEFEGOJPLKNMNNFBEBMLDHOKG();
	}
}
