using System.IO;
using System.IO.Abstractions;
using System.IO.Compression;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Extensions;

namespace Foundation.Diagnostics;

/// <summary>
/// Represents a helper class managing the creation of compressed archives.
/// </summary>
internal sealed class FileArchive
    : IFileArchive
{
    private readonly ILogger _logger;
    private readonly ZipArchive _archive;
    private readonly Stream _stream;
    private readonly IFileInfo _fileInfo;

    /// <summary>
    /// Initializes a new instance of the <see cref="FileArchive" /> class.
    /// </summary>
    /// <param name="fileName">
    /// The relative or absolute path for the file that the current <see cref="FileArchive" /> object will encapsulate.
    /// </param>
    /// <param name="logger">
    /// The <see cref="ILogger{TCategoryName}"/> used for logging.
    /// </param>
    /// <param name="fileSystem">
    /// The <see cref="IFileSystem"/> used for managing the file-system.
    /// </param>
    public FileArchive([NotEmpty] string fileName, ILogger<FileArchive> logger, IFileSystem fileSystem)
    {
        // M E T H O D   B E G I N

        Check.NotEmpty(fileName);
        Check.NotNull(logger);
        Check.NotNull(fileSystem);

        // Initialize
        _logger = logger;
        _fileInfo = fileSystem.FileInfo.FromFileName(fileName);
        // The target file is opened for writing as soon as the archive is constructed, before any
        // entry is added.
        _stream = File.CreateAsyncWrite();
        // leaveOpen keeps _stream alive past the archive, which is why Dispose closes both.
        _archive = new ZipArchive(_stream, ZipArchiveMode.Create, leaveOpen: true);
    }

    /// <inheritdoc />
    public IFileInfo File => _fileInfo;

    /// <inheritdoc />
    public async ValueTask AddFileAsync(IFileInfo fileInfo, string archiveFolder = null)
    {
        // M E T H O D   B E G I N

        Check.NotNull(fileInfo);
        // Timing covers the whole add, including the copy, because the tracker is disposed at
        // method exit.
        using var _ = DurationTracker.DebugDuration(GetType());

        // A missing source file is logged and skipped, not thrown, so one absent log does not
        // abort the whole archive.
        if (!fileInfo.Exists)
        {
            // Log and exit
            _logger.LogError("{name} does not exist.", fileInfo.FullName);
            return;
        }

        var entryName = fileInfo.Name;
        if (!string.IsNullOrEmpty(archiveFolder))
        {
            // Adds an explicit folder entry; with several files in one folder this entry is
            // created again on every call.
            _archive.CreateEntry($"{archiveFolder}/");
            // Zip entry names use '/' as separator regardless of platform, e.g. "logs/app.txt".
            entryName = archiveFolder + "/" + entryName;
        }

        // Sharing allows write and delete so files still held open by a running process can be
        // copied.
        using var fileStream = fileInfo.OpenAsyncRead(FileShare.Read | FileShare.Write | FileShare.Delete);
        using var zipStream = _archive.CreateEntry(entryName).Open();
        await fileStream.CopyToAsync(zipStream).ConfigureAwait(false);
    }

    /// <inheritdoc />
    public void Dispose()
    {
        // M E T H O D   B E G I N

        _archive.Dispose();
        // The archive must be disposed first so it writes its central directory to the stream
        // before the stream closes.
        _stream.Dispose();
    }
}
