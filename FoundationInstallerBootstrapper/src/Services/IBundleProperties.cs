namespace Foundation.Installer.Bootstrapper.Services
{
    /// <summary>
    /// The bundle file the installer was started from: its path, MD5 hash and size.
    /// </summary>
    internal interface IBundleProperties
    {
        string OriginalSource { get; }

        string MD5 { get; }

        long SizeInBytes { get; }
    }
}
