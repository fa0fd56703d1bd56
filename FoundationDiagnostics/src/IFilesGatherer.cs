/*
 * Declares a gatherer that streams file entries from a diagnostics backup; unlike the
 * app-diagnostics gatherer, this one requires a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using Foundation.Diagnostics.Backup;

namespace Foundation.Diagnostics;

public interface IFilesGatherer
{
    IAsyncEnumerable<FileGathererEntry> CollectAsync(IDiagnosticsBackup backup, CancellationToken token);
}
