namespace Suite.Common.Av.Communication.Callbacks
{
	/// <summary>
	/// Enumeration of scan callback types
	/// </summary>
	public enum ScanCallbackType
	{
		/// <summary>
		/// Unknown is zero, so an uninitialised callback type reads as Unknown rather than Start.
		/// </summary>
		Unknown = 0,
		Start = 1,
		Pause = 2,
		Resume = 3,
		Cancel = 4,
		Completed = 5,
		Started = Start,
		Paused = Pause,
		Resumed = Resume,
		Canceled = Cancel
	}
}
