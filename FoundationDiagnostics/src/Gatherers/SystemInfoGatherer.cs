/*
 * Captures the output of the Windows systeminfo command into a file in the diagnostics backup, as
 * CSV records without a header row.
 */
using System.IO;
using System.IO.Abstractions;
using System.Text;
using Foundation.Annotations;
using Foundation.Common.Extensions;
using Foundation.Composition.DependencyInjection;
using Foundation.Diagnostics.Backup;
using Foundation.Logging;
using System.Threading;
using System.Threading.Tasks;

namespace Foundation.Diagnostics.Gatherers;

[Compose(typeof(IFilesGatherer))]
[Priority(AssemblyPriorities.Diagnostics)]
internal sealed class SystemInfoGatherer : FileGathererBase
{
    public SystemInfoGatherer(IFileSystem fileSystem)
        : base(fileSystem)
    {
    }

    protected override string DiagnosticsResultFileName => "systeminfo.txt";

    /// <summary>
    /// This method runs synchronously and ignores the token. The writer and stream are disposed at
    /// the end of this scope, so the file is complete before the finished task is handed back.
    /// </summary>
    protected override Task<FileGathererEntry> CollectAsyncCore(IDiagnosticsBackup backup, CancellationToken token)
    {
        var file = GenerateFileInfo(backup, DiagnosticsResultFileName);
        using var stream = file.CreateAsyncWrite();
        using var writer = new StreamWriter(stream, Encoding.UTF8, 4096);

        GathererHelper.PrintCmdExecuteOutput("systeminfo /FO CSV /NH", writer.WriteLine);
        return Task.FromResult(new FileGathererEntry(file, string.Empty));
    }
}
