namespace Suite.Common.Av.Scan
{
	/// <summary>
	/// Specifies what action should be preformed by the user interface once scan is completed.
	/// </summary>
	public enum AfterScanAction
	{
		/// <summary>
		/// Interface should not do anything.
		/// </summary>
		DoNothing = 0,
		/// <summary>
		/// Interface should log off.
		/// </summary>
		LogOff = 1,
		/// <summary>
		/// Interface should shut down the computer.
		/// </summary>
		Shutdown = 2
	}
}
