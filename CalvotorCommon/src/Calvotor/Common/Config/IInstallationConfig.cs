namespace Calvotor.Common.Config;

/// <summary>
/// Defines installation config provider.
/// </summary>
public interface IInstallationConfig
{
    /// <summary>
    /// Returns true if the loaded configuration is valid.
    /// </summary>
    bool IsValid { get; }

    /// <summary>
    /// Returns the installation directory path.
    /// </summary>
    string InstallationDirectory { get; }

    /// <summary>
    /// Returns the package list location.
    /// </summary>
    string PackageListLocation { get; }
}
