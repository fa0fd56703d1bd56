namespace Suite.Common.Av
{
	/// <summary>
	/// Represents a threat severity.
	/// </summary>
	public enum ThreatSeverity
	{
		/// <summary>
		/// Unknown threat severity.
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// Low severity.
		/// </summary>
		Low,

		/// <summary>
		/// Medium severity.
		/// </summary>
		Medium,

		/// <summary>
		/// High severity.
		/// </summary>
		High,
	}
}
