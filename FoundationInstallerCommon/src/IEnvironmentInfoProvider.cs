/*
 * Supplies the operating system name and version, plus a framework version, as strings.
 */
namespace Foundation.Installer.Common
{
    public interface IEnvironmentInfoProvider
    {
        string OsVersion { get; }

        string Os { get; }

        string FxVersion { get; }
    }
}
