namespace Foundation.Common.IO
{
    /// <summary>
    /// Finds where a symbolic link or junction points.
    /// </summary>
    public interface ISymlinkResolver
    {
        /// <returns>False when the path is no link or cannot be resolved.</returns>
        bool TryResolve(string filePath, out string? target);
    }
}
