using System.IO.Abstractions;

namespace Foundation.Common.IO
{
    /// <summary>
    /// Gives file objects over the file system in use.
    /// </summary>
    public interface IFileInfoProvider
    {
        IFileInfo GetFileInfo(string path);
    }
}
