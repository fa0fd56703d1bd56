namespace Foundation.Common.IO
{
    /// <summary>
    /// File system questions about paths that may be longer than the classic limit.
    /// </summary>
    public interface ILongPathHelper
    {
        /// <summary>
        /// True when a file or folder exists at the path.
        /// </summary>
        bool PathExists(string path);
    }
}
