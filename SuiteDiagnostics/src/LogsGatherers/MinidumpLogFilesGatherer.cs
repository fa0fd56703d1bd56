/*
 * Picks the newest minidump written for the agent process under the Windows folder and hands it to
 * the backup, or nothing when the folder is missing or empty, or when the newest dump is too
 * large.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Calvotor.Aura.Common.Execution;
using Foundation.Diagnostics;
using Foundation.Diagnostics.Backup;
using Foundation.Diagnostics.LogsGatherers;

namespace Suite.Diagnostics.LogsGatherers;

internal class MinidumpLogFilesGatherer : LogFilesGathererBase
{
  /// <summary>
  /// 50 MiB, that is 50 × 1024 × 1024 bytes; a dump of this size or larger is skipped.
  /// </summary>
  private const long MaxMinidumpSize = 52428800L;

  public MinidumpLogFilesGatherer(IFileSystem fileSystem) : base(fileSystem)
  {
  }

  protected override async IAsyncEnumerable<FileGathererEntry> CollectAsyncCore(IDiagnosticsBackup backup,
    [EnumeratorCancellation] CancellationToken token)
  {
    await Task.CompletedTask.ConfigureAwait(false);

    var location = GetExpectedLocation();

    if (FileSystem.Directory.Exists(location))
    {
      // Sorting by LastWriteTime descending puts the most recently written dump first, so older
      // dumps are never gathered.
      var latest = FileSystem.Directory.EnumerateFiles(location, "*.dmp")
        .Select(file => new FileInfo(file))
        .OrderByDescending(file => file.LastWriteTime)
        .ToList()
        .FirstOrDefault();

      // An empty folder gives null here, so nothing is yielded.
      if (latest != null && latest.Length < MaxMinidumpSize)
      {
        yield return new FileGathererEntry(FileSystem.FileInfo.FromFileName(latest.FullName),
          AgentConstants.MinidumpLocationName);
      }
    }
  }

  private static string GetExpectedLocation()
  {
    // don't create the location if it doesn't exist ...

    var dump = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows),
      $"Minidump-{AgentConstants.ProcessName}");

    return dump;
  }
}
