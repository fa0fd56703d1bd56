using System.IO.Abstractions;
using Foundation.Annotations;

namespace Foundation.Common.IO
{
    public sealed class FileInfoProvider : IFileInfoProvider
    {
        private readonly IFileSystem _fileSystem;

        public FileInfoProvider(IFileSystem fileSystem)
        {
            _fileSystem = Check.NotNull(fileSystem, nameof(fileSystem));
        }

        /// <summary>
        /// Rejects an empty path, then asks the injected file system for the file object.
        /// </summary>
        public IFileInfo GetFileInfo(string path) => _fileSystem.FileInfo.New(Check.NotEmpty(path, nameof(path)));
    }
}
