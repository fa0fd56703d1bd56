using System.IO.Abstractions;
using Microsoft.Extensions.Logging;
using Foundation.Annotations;

namespace Foundation.Diagnostics;

/// <summary>
/// Represents the default implementation of the factory trying to resolve compressed
/// <see cref="IFileArchive"/> instances.
/// </summary>
internal sealed class FileArchiveFactory : IFileArchiveFactory
{
    /// <summary>
    /// Typed as ILogger&lt;FileArchive&gt; so every archive created here logs under the archive's
    /// category rather than the factory's.
    /// </summary>
    private readonly ILogger<FileArchive> _logger;
    private readonly IFileSystem _fileSystem;

    /// <summary>
    /// Initializes a new instance of the <see cref="FileArchiveFactory"/> class.
    /// </summary>
    /// <param name="logger">
    /// The <see cref="ILogger{TCategoryName}"/> used when logging.
    /// </param>
    /// <param name="fileSystem">
    /// The <see cref="IFileSystem"/> representing the file-system.
    /// </param>
    public FileArchiveFactory(ILogger<FileArchive> logger, IFileSystem fileSystem)
    {
        _logger = Check.NotNull(logger);
        _fileSystem = Check.NotNull(fileSystem);
    }

    /// <inheritdoc />
    public IFileArchive Create([NotEmpty] string fileName)
    {
        // Validated here as well as in the FileArchive constructor, so a bad name fails before any
        // file-system lookup.
        Check.NotEmpty(fileName);

        // Each call yields a new archive that owns an open stream; the caller must dispose it.
        return new FileArchive(fileName, _logger, _fileSystem);
    }
}
