namespace Suite.Common.Av.Activity
{
	/// <summary>
	/// Values are implicit and positional, starting at zero with Found; reordering changes every
	/// stored number.
	/// </summary>
	public enum ActivityType
	{
		Found,
		Quarantined,
		Deleted,
		Restored,
		ProcessTerminated,
		Revert,
		None,
		/// <summary>
		/// The service's names for a found threat, a quarantined or restored item and a
		/// terminated ransomware process.
		/// </summary>
		OnDemandScan = Found,
		Quarantine = Quarantined,
		Restore = Restored,
		Ransomware = ProcessTerminated,
	}
}
