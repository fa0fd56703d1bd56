namespace Suite.Client.Launchers;

internal sealed partial class TotalCleanerLauncherService
{
	/// <summary>
	/// The cleaner's name in the installed programs' registry entries.
	/// </summary>
	private const string TotalCleanerName = "TotalCleaner";

	/// <summary>
	/// The cleaner's program file in its install location.
	/// </summary>
	private const string TotalCleanerExe = "TotalCleaner.exe";
}
