/*
 * Declares a gatherer that streams file entries asynchronously from a diagnostics backup, with a
 * cancellation token that callers may omit.
 */
using System.Collections.Generic;
using System.Threading;
using Foundation.Diagnostics.Backup;

namespace Foundation.Diagnostics.AppDiagnostics;

public interface IAppDiagnosticsGatherer
{
    IAsyncEnumerable<FileGathererEntry> CollectAsync(IDiagnosticsBackup backup, CancellationToken token = default);
}
