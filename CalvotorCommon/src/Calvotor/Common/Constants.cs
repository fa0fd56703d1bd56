using Calvotor.Common.Config;

namespace Calvotor.Common
{
    /// <summary>
    /// Names of the antivirus' registry values, folders and files.
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// The folder beside the program that stands in for the installation folder when the
        /// installation's registry key cannot be read.
        /// </summary>
        public const string UserInstallationFolder = "Av";

        public static class Registry
        {
            /// <summary>
            /// The uninstall key of the product, under which the brand's key is found.
            /// </summary>
            public const string Prefix = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";

            public const string CommonApplicationsDataDirName = "InstallLocation";
        }

        /// <summary>
        /// The package list: the installed packages and their versions.
        /// </summary>
        public static class Pal
        {
            public const string PackageListLocation = "PackageListLocation";

            public const string PackageListFileName = LocationsProviderConstants.PackageListFileName;
        }

        public static class Folder
        {
            public const string Brand = "Calvotor";

            public const string Common = "Common";

            public const string AvEngines = LocationsProviderConstants.AvEnginesFolderName;

            public const string AvEnginesUpdateLogExport = "AvEngineUpdateLogs";

            public const string Downloads = LocationsProviderConstants.DownloadsFolderName;

            public const string Quaratine = LocationsProviderConstants.QuarantineFolderName;
        }

        public static class Files
        {
            public const string QuarantineFile = LocationsProviderConstants.QuarantineFileName;

            public const string WhitelistFile = LocationsProviderConstants.WhitelistFileName;

            public const string Remediation = LocationsProviderConstants.RemediationFileName;
        }

        public static class Paths
        {
            public const string Services = "Services";
        }
    }
}
