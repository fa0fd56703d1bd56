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
	}
}
