namespace Suite.Client.Presentation.Update;

/// <summary>
/// The architecture names an update wall lists, separated by semicolons.
/// </summary>
internal static class ArchitectureKeys
{
    public const string Win32 = "win32";
    public const string Win64 = "win64";
}
