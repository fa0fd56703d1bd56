/*
 * Holds fixed lists of folders, registry keys, process names and executable paths that the enable
 * and disable controls hand to the self-protection service. Folder and executable paths keep
 * environment-variable tokens unexpanded. TrustedProcesses also carries a {version} token that
 * SelfProtectionEnableControl replaces before use.
 */
using Suite.Identity;

namespace Calvotor.Aura.Manager.SelfProtection;

internal sealed class SelfProtectionConstants
{
    public static readonly string[] ProtectedPaths =
    [
        @"%ProgramData%\Av\Aura\Agent\Database",
        @"%ProgramData%\Av\Aura\Agent\Installation",
        @"%ProgramFiles%\Av\Aura\Agent\Engine",
        @"%ProgramData%\Av\Aura\Agent\Logs",
        @"%ProgramFiles%\Av\Aura\Agent\Components"
    ];

    /// <summary>
    /// Registry keys are written without a hive prefix.
    /// </summary>
    public static readonly string[] ProtectedRegistryPaths =
    [
        @"SOFTWARE\WOW6432Node\Av",
        @"SOFTWARE\WOW6432Node\Av\Aura",
        @"SOFTWARE\WOW6432Node\Av\Aura\Agent",
        @"SOFTWARE\WOW6432Node\Av\Aura\Agent\Users",
        @"SOFTWARE\WOW6432Node\Av\Aura\Agent\Components",
        @"SOFTWARE\WOW6432Node\Av\Aura\Agent\OnAccessScan",
        @"SOFTWARE\WOW6432Node\Av\Aura\Agent\Users",
        @"SOFTWARE\WOW6432Node\Av\Aura\Agent"
    ];

    public static readonly string[] ProtectedProcesses =
    [
        "Av.Aura.DepLib.exe",
        "Av.Aura.Manager.exe"
    ];

    /// <summary>
    /// Every entry contains {version}, which ReplaceVersion overwrites in place in this shared
    /// static array when protection is enabled.
    /// </summary>
    public static readonly string[] TrustedProcesses =
    [
        @"%ProgramFiles%\Av\Aura\Agent\Components\{version}\Av.Aura.UIAgent.exe",
        @"%ProgramFiles%\Av\Aura\Agent\Setup\Install\{version}\Av.Aura.Setup.exe",
        @"%ProgramFiles%\Av\Aura\Agent\Components\{version}\Av.Aura.Scan.exe",
        @"%ProgramFiles%\Av\Aura\Agent\Components\{version}\Av.Aura.Update.exe",
        @"%ProgramFiles%\Av\Aura\Agent\Setup\Uninstall\{version}\Av.Aura.Uninstall.exe"
    ];
}
