namespace Foundation.Common.Data.Coding;

/// <summary>
/// 		Describes how a number should be interpolated into a point in time
/// </summary>
public enum UnixTimeKind
{
	/// <summary>
	/// 		Implies time in seconds
	/// </summary>
	Seconds,

	/// <summary>
	/// 		Implies time in milliseconds
	/// </summary>
	Milliseconds,
}
