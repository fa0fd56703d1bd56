/*
 * Holds the fixed names and identifiers the cleanup looks for: service names, an executable name,
 * a directory name and the GUIDs of installed packages.
 */
using System;

namespace Suite.Installer.Cleanup
{
    internal static class Defs
    {
        public const string ProductCanonicalName = "UltraAvApp";
        
        
        public const string AvAuraAntivirusName = "TelmeTo";
        public const string AuWatchdogServiceName = "AuWatchDogService";
        public const string AvSdkServiceName = "UltraAV.Service";
        public const string WatchDogExeName = "avwatchdog.exe";
        public const string UltraAvAppDirectoryName = "UltraAvApp";
        public static readonly Guid AvAuraEngineX64Id = new Guid("E43F2902-B5C4-44B1-85D3-98BB206FE98A");
        public static readonly Guid AvAuraDriverX64Id = new Guid("59468A1F-56A7-4CE1-B525-2099A91C13C3");
        /// <summary>
        /// These four are taken from Identity.Defs when this class is initialized, so cleanup code
        /// reaches them here without repeating the values.
        /// </summary>
        public static readonly Guid UpgradeCode = Identity.Defs.UpgradeCode;
        public static readonly Guid ProjectGuidX64 = Identity.Defs.ProjectGuidX64;
        public static readonly Guid CleanupProjectGuid = Identity.Defs.CleanupProjectGuid;
        public static readonly Guid LegacyDravofenCode = Identity.Defs.LegacyDravofenCode;
    }
}
