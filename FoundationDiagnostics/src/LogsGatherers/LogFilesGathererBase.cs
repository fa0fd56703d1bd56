using System.Collections.Generic;
using System.IO.Abstractions;
using System.Threading;
using Foundation.Annotations;
using Foundation.Diagnostics.Backup;

namespace Foundation.Diagnostics.LogsGatherers;

/// <summary>
/// Base of the gatherers that copy log files into the backup, any number of entries per run.
/// </summary>
public abstract class LogFilesGathererBase : IFilesGatherer
{
    protected LogFilesGathererBase(IFileSystem fileSystem)
    {
        FileSystem = Check.NotNull(fileSystem, nameof(fileSystem));
    }

    protected IFileSystem FileSystem { get; }

    public IAsyncEnumerable<FileGathererEntry> CollectAsync(IDiagnosticsBackup backup, CancellationToken token)
    {
        Check.NotNull(backup, nameof(backup));

        return CollectAsyncCore(backup, token);
    }

    protected abstract IAsyncEnumerable<FileGathererEntry> CollectAsyncCore(IDiagnosticsBackup backup, CancellationToken token);
}
