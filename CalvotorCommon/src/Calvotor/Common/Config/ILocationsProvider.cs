/*
 * Declares how callers get the file and folder paths of the antivirus components, such as engines,
 * downloads, quarantine and whitelist. It sits beside a set of bare file and folder names that
 * only this assembly can see.
 */
namespace Calvotor.Common.Config;

/// <summary>
/// Defines packages and drivers folders location provider
/// </summary>
public interface ILocationsProvider
{
    string AvEnginesFolder { get; }

    string AvEngineUpdateLogsExportFolder { get; }

    string DownloadsFolder { get; }

    string PackageListFile { get; }

    string QuarantineFile { get; }

    string UserInstallationFolder { get; }

    string WhitelistFile { get; }

    string QuarantineFolder { get; }

    string RemediationPath { get; }

    string AvCommonDataPath { get; }

    string GenerateTempFolder();
}

/// <summary>
/// Each value is a bare name with no directory part.
/// </summary>
internal static class LocationsProviderConstants
{
    internal const string AvEnginesFolderName = "AVEngines";
    internal const string DownloadsFolderName = "downloads";
    internal const string QuarantineFolderName = "quarantine";
    internal const string PackageListFileName = "PackageList.json";
    internal const string QuarantineFileName = "quarantine.dat";
    internal const string WhitelistFileName = "whitelist.dat";
    internal const string RemediationFileName = "remediation.exe";
}
