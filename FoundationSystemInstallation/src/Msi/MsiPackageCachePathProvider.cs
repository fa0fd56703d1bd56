/*
 * Builds the path of a folder named "Package Cache" inside the all-users application data folder
 * of the current platform.
 */
namespace Foundation.SystemInstallation.Msi
{
    using System;
    using System.IO;

    internal class MsiPackageCachePathProvider : IMsiPackageCachePathProvider
    {
        public string GetPackageCachePath() => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Package Cache");
    }
}
