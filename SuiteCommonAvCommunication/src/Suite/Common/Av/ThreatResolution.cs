namespace Suite.Common.Av
{
	/// <summary>
	/// Represents virus resolution actions.
	/// </summary>
	public enum ThreatResolution
	{
		/// <summary>
		/// Undetermined/not yet assigned.
		/// </summary>
		None,
		/// <summary>
		/// Members after None take implicit values by position, so inserting one shifts all later
		/// values.
		/// </summary>
		Blocked,
		Quarantined,
		Removed,
		Wiped,
		/// <summary>
		/// Moved to quarantine.
		/// </summary>
		Moved = Quarantined,
	}
}
