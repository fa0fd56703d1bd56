namespace Calvotor.Scanner.OnAccessScan;

/// <summary>
/// Log message templates of the on-access scan setting.
/// </summary>
internal static class Log
{
    /// <summary>
    /// The placeholders are structured-logging names filled in order; SettingChanged takes the old
    /// state, then the new.
    /// </summary>
    public const string SettingChanged = "On-access scan setting changed: {OldState} -> {NewState}";

    public const string InvalidSettingValueWasFoundInDatabase = "Invalid on-access scan setting {State} was found in the database, the scan is enabled";

    public const string InvalidPausedInfoWasFoundInDatabase = "On-access scan setting {State} has no pause window in the database, the scan is enabled";

    public const string UnhandledExceptionHasBeenOccurred = "Unhandled exception has occurred";
}
