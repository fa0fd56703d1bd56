namespace Suite.Diagnostics.ErrorTracker.Properties
{
	/// <summary>
	/// The message texts of the error trackers.
	/// </summary>
	internal static class Resources
	{
		/// <summary>
		/// Logged when one tracker fails; the placeholder takes the tracker's type name.
		/// </summary>
		internal static string TrackError_Failed => "Error tracker {ErrorTracker} failed to track the error.";
	}
}
