namespace Foundation.Installer.Common.Logging
{
    /// <summary>
    /// Exposes the path of the file the installer log is written to.
    /// </summary>
    public interface ILogFilePathProvider
    {
        string LogFilePath { get; }
    }
}
