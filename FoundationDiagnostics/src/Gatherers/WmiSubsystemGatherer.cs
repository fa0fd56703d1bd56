/*
 * Reports on the Windows Management Instrumentation subsystem. It writes the state of the Winmgmt
 * service, then a blank line, then the WinRM service configuration as printed by the winrm
 * command. All of it goes to one text file in the diagnostics backup.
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
internal class WmiSubsystemGatherer : FileGathererBase
{
    public WmiSubsystemGatherer(IFileSystem fileSystem)
        : base(fileSystem)
    {
    }

    protected override string DiagnosticsResultFileName => "wmi_subsystem.txt";

    protected async override Task<FileGathererEntry> CollectAsyncCore(IDiagnosticsBackup backup, CancellationToken token)
    {
        var file = GenerateFileInfo(backup, DiagnosticsResultFileName);
        using var stream = file.CreateAsyncWrite();
        using var writer = new StreamWriter(stream, Encoding.UTF8, 4096);

        // The status tree is rendered to text through LevelElement.ToString. The empty line after
        // it separates that block from the command output.
        await writer.WriteLineAsync(BuildWmiStatus().ToString()).ConfigureAwait(false);
        await writer.WriteLineAsync().ConfigureAwait(false);

        GathererHelper.PrintCmdExecuteOutput("winrm get winrm/config/service", writer.WriteLine);

        return new FileGathererEntry(file, string.Empty);
    }

    /// <summary>
    /// Builds a tree rooted at an element named WmiSubsystem, with a single child holding the
    /// Winmgmt service state.
    /// </summary>
    private static LevelElement BuildWmiStatus()
    {
        LevelElement levelElement = new LevelElement("WmiSubsystem");
        levelElement.AddSubElement(GathererHelper.GetServiceState("Winmgmt"));
        return levelElement;
    }
}
