namespace Suite.Common.Av
{
	/// <summary>
	/// Enumerates types of license expiration states.
	/// </summary>
	public enum ExpirationType
	{
		/// <summary>
		/// There is no license expiration to notify the user about yet.
		/// </summary>
		None,
		/// <summary>
		/// License is about to expire, user should be informed to extend it.
		/// </summary>
		ExpirationInProgress,
		/// <summary>
		/// License has already expired. 
		/// </summary>
		Expired
	}
}
