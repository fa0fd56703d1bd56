/*
 * Records tracking events in a local file. Track hands each event to a task queue created in the
 * constructor, and the queued work appends one line per event to events.raw under the common
 * application data path. Each line is the serialized event data, UTF-8 encoded and then Base64
 * encoded. Failures inside the queued work are logged and not passed to the caller. Disposing
 * releases the queue through its ownership token.
 */
using System.IO;
using System.Text;
using Foundation.Annotations;
using Foundation.Common.Threading;
using Foundation.Installer.Common.Logging;
using Foundation.Tracking;

namespace Foundation.Installer.Common.Tracking;

internal sealed class FileSystemEventTracker : BaseEventTracker, IFileSystemEventTracker
{
    private const string RelativePath = @"user\rep";
    private const string InstallerEventsFileName = "events.raw";
    private readonly ILogger _logger;
    private readonly ITaskQueue _taskQueue;
    private readonly ITaskQueueOwnershipToken _taskQueueToken;
    private readonly string _reportPath;

    public FileSystemEventTracker(
        IGlobalPropertiesService globalPropertiesService,
        ILogger logger,
        IPathCatalog pathCatalog)
        : base(globalPropertiesService)
    {
        Check.NotNull(logger);
        Check.NotNull(pathCatalog);

        _logger = logger;
        // With RelativePath this resolves to the common data path followed by user\rep\events.raw.
        _reportPath = Path.Combine(pathCatalog.ApplicationCommonDataPath, RelativePath, InstallerEventsFileName);

        // The out token owns the queue, and both Dispose methods release it through that token.
        _taskQueue = TaskQueueFactory.CreateWithLogging(nameof(FileSystemEventTracker), out _taskQueueToken);
    }

    public void Dispose()
        => _taskQueueToken.Dispose();

    public async ValueTask DisposeAsync()
        => await _taskQueueToken.DisposeAsync().ConfigureAwait(false);

    public override void Track(EventMetadata eventMetadata, IReadOnlyDictionary<string, object> payload)
    {
        _taskQueue.Enqueue(async () =>
        {
            try
            {
                // Each write open/close completes the file to prevent / minimize chance of "damaged" file while MSI is working

                var folderPath = Directory.GetParent(_reportPath);
                // Creates the report folder on first use, because FileStream with FileMode.Append
                // does not create missing directories.
                if (!folderPath.Exists)
                    folderPath.Create();

                const int bufferSize = 1024 * 4;
                // FileShare.Read lets other processes read the file while it is open for
                // appending.
                using var file = new FileStream(_reportPath, FileMode.Append, FileAccess.Write, FileShare.Read, bufferSize, useAsync: true);
                using var writer = new StreamWriter(file);

                var trackData = Prepare(eventMetadata.EventName, payload);
                var json = SerializeData(trackData);
                // Base64 keeps each event on exactly one line even when the JSON contains line
                // breaks, so a reader can split the file by lines.
                var line = Convert.ToBase64String(Encoding.UTF8.GetBytes(json));

                await writer.WriteLineAsync(line).ConfigureAwait(false);
                await writer.FlushAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // Exceptions are only logged, so a failed write drops that event.
                _logger.Log("[{0}] {1}::{2} Exception: {3}", Environment.CurrentManagedThreadId, nameof(FileSystemEventTracker), nameof(Track), e);
            }
        });
    }
}
