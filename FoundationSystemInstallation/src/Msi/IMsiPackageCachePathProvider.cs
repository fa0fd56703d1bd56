namespace Foundation.SystemInstallation.Msi
{
    /// <summary>
    /// Gives the folder where installed packages are cached.
    /// </summary>
    public interface IMsiPackageCachePathProvider
    {
        string GetPackageCachePath();
    }
}
