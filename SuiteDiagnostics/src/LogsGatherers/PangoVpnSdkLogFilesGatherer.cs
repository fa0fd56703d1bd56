/*
 * Reports two fixed log files under the Pango folder in the machine-wide application data folder,
 * both under the same location name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Calvotor.Aura.Common.Execution;
using Foundation.Diagnostics;
using Foundation.Diagnostics.Backup;
using Foundation.Diagnostics.LogsGatherers;

namespace Suite.Diagnostics.LogsGatherers;

internal class PangoVpnSdkLogFilesGatherer : LogFilesGathererBase
{
  public PangoVpnSdkLogFilesGatherer(IFileSystem fileSystem) : base(fileSystem)
  {
  }

  protected override async IAsyncEnumerable<FileGathererEntry> CollectAsyncCore(IDiagnosticsBackup backup,
    [EnumeratorCancellation] CancellationToken token)
  {
    // Awaiting a completed task lets the method be an async iterator while the body still runs
    // synchronously.
    await Task.CompletedTask.ConfigureAwait(false);

    var commonAppData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
      "Pango");

    var locations = new[]
    {
      Path.Combine(commonAppData, "Logs", "AndroidLog.log"),
      Path.Combine(commonAppData, "AndroidToWindows", "Logs", "PangoVpnSDK_DotNet.log")
    };

    // Each path is yielded without checking that the file exists, so both entries are always
    // produced.
    foreach (var location in locations)
    {
      yield return new FileGathererEntry(FileSystem.FileInfo.FromFileName(location),
        AgentConstants.PangoVpnSdkLocationName);
    }
  }
}
