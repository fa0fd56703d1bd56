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
internal sealed class PowerCfgGatherer : FileGathererBase
{
    public PowerCfgGatherer(IFileSystem fileSystem)
        : base(fileSystem)
    {
    }

    protected override string DiagnosticsResultFileName => "power_status.txt";

    /// <summary>
    /// Runs synchronously and returns a completed task; the command blocks the calling thread until
    /// it exits.
    /// </summary>
    protected override Task<FileGathererEntry> CollectAsyncCore(IDiagnosticsBackup backup, CancellationToken token)
    {
        var file = GenerateFileInfo(backup, DiagnosticsResultFileName);
        using var stream = file.CreateAsyncWrite();
        using var writer = new StreamWriter(stream, Encoding.UTF8, 4096);

        // The cmd "||" runs the second command only when the battery report fails, so the file
        // holds whichever succeeded; each report goes to a temporary file that is then typed out.
        var reportPath = Path.GetTempFileName();
        try
        {
            GathererHelper.PrintCmdExecuteOutput($"(powercfg /batteryreport /output \"{reportPath}\" && type \"{reportPath}\") || (powercfg /srumutil /output \"{reportPath}\" && type \"{reportPath}\")", writer.WriteLine);
        }
        finally
        {
            File.Delete(reportPath);
        }
        return Task.FromResult(new FileGathererEntry(file, string.Empty));
    }
}
