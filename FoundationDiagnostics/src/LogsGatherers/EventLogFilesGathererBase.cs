using System.Diagnostics.Eventing.Reader;
using System.IO.Abstractions;
using Foundation.Annotations;
using Foundation.Diagnostics.Backup;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;
using NLog;

namespace Foundation.Diagnostics.LogsGatherers;

/// <summary>
/// Base class for classes that collect eventlogs.
/// </summary>
/// <seealso cref="System.IDisposable" />
/// <remarks><see cref="NLog.LogManager.GetCurrentClassLogger()"/> is used in order to obtain a <see cref="NLog.Logger"/> instance for logging.</remarks>
public abstract class EventLogFilesGathererBase : LogFilesGathererBase, IDisposable
{
  /// <summary>
  /// Static NLog logger shared by all instances.
  /// </summary>
  private static readonly ILogger Log = global::NLog.LogManager.GetCurrentClassLogger();
  /// <summary>
  /// The <see cref="EventLogSession"/>, held by its interface so that this type loads where the
  /// event log reader is missing (Mono); made at the first export.
  /// </summary>
  private IDisposable? _eventLogSession;
  private bool _disposed;

  /// <summary>
  /// Initializes a new instance of the <see cref="EventLogFilesGathererBase"/> class.
  /// </summary>
  protected EventLogFilesGathererBase(IFileSystem fileSystem) : base(fileSystem)
  {
  }

  /// <summary>
  /// Gets the XPath query fpr reading out the event log.
  /// </summary>
  protected abstract string EventLogQuery { get; }

  /// <summary>
  /// Gets the list of event logs that will be collected.
  /// </summary>
  protected abstract IEnumerable<(string logName, string backupFileName)> EventLogList { get; }

  /// <summary>
  /// Releases unmanaged and - optionally - managed resources.
  /// </summary>
  public void Dispose()
  {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  protected override async IAsyncEnumerable<FileGathererEntry> CollectAsyncCore(IDiagnosticsBackup backup, [EnumeratorCancellation] CancellationToken token = new CancellationToken())
  {
    Check.NotNull(backup, nameof(backup));
    await Task.CompletedTask;
    foreach (var (logName, backupFileName) in EventLogList)
    {
      // Logs that fail to export are skipped, so fewer entries than listed logs may be produced.
      if (!TryCreateEntryFromEventLog(logName, backupFileName, backup.Directory.FullName, out var file))
      {
        continue;
      }

      // Event log entries carry an empty scope.
      yield return new FileGathererEntry(file, string.Empty);
    }
  }

  private bool TryCreateEntryFromEventLog(string eventLogName, string backupFileName, string backupDirectoryPath, [NotNullWhen(true)] out IFileInfo? file)
  {
    var backupEntryPath = FileSystem.Path.Combine(backupDirectoryPath, $"{backupFileName}.xml");
    try
    {
      // Writes the log with its rendered messages straight into the backup directory, overwriting
      // nothing beyond the target path.
      ExportLogAndMessages(eventLogName, backupEntryPath);
    }
    catch (Exception ex)
    {
      // Any export failure, such as missing rights to the Security log, is only logged; the file
      // check below decides success.
      Log.Warn(ex);
    }

    file = FileSystem.FileInfo.FromFileName(backupEntryPath);
    // Success depends on the file existing, so a file left by an earlier run counts even if this
    // export failed.
    return file is not null && file.Exists;
  }

  /// <summary>
  /// One session is made at the first export, reused for every other and released in Dispose. Kept
  /// apart so that only this method needs the event log reader, and fails where it is missing.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  private void ExportLogAndMessages(string eventLogName, string backupEntryPath)
  {
    var session = (EventLogSession)(_eventLogSession ??= new EventLogSession());
    session.ExportLogAndMessages(eventLogName, PathType.LogName, EventLogQuery, backupEntryPath);
  }

  /// <summary>
  /// Releases unmanaged and - optionally - managed resources.
  /// </summary>
  /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
  protected virtual void Dispose(bool disposing)
  {
    // Repeated Dispose calls are ignored.
    if (_disposed)
    {
      return;
    }

    if (disposing)
    {
      _eventLogSession?.Dispose();
    }

    _disposed = true;
  }
}
