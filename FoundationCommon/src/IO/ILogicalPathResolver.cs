namespace Foundation.Common.IO
{
    /// <summary>
    /// Turns the device paths the system reports (\Device\HarddiskVolume3\...) into drive paths.
    /// </summary>
    public interface ILogicalPathResolver
    {
        /// <exception cref="System.IO.DirectoryNotFoundException">No drive maps to the path's device.</exception>
        string GetLogicalPath(string devicePath);
    }
}
