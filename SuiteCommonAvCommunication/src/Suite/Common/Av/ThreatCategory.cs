namespace Suite.Common.Av
{
	/// <summary>
	/// Unknown is pinned at zero so a default or unset value reads as unknown; the later members
	/// take implicit values in declaration order.
	/// </summary>
	public enum ThreatCategory
	{
		/// <summary>
		/// Unknown threat category.
		/// Used when the threat category information is not available or cannot be determined.
		/// </summary>
		Unknown = 0,
		
		/// <summary>
		/// Outdated software to remove (e.g. old versions of PUAs).
		/// </summary>
		OutdatedSoftware,
		
		/// <summary>
		/// Actual malware or security threats that need immediate remediation.
		/// </summary>
		Malware
	}
}
