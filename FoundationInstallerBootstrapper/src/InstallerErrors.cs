/*
 * Named integer error codes for use by the installer.
 */
namespace Foundation.Installer.Bootstrapper;

public static class InstallerErrors
{
    public const int RebootRequired = -2147024546;

    public const int PlatformUsupported = -2147023263;

    public const int AnotherInstallationInProgress = 1626;
}
