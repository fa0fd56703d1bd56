/*
 * Writes a text report of the machine's network adapters into the diagnostics backup, drawing on
 * two sources in turn. A header line opens each section, and each adapter is serialized to JSON on
 * its own line: first those from NetworkAdapterManager, then those from DeviceManager. The
 * gatherer is registered for composition as an IFilesGatherer and returns an entry pointing at the
 * file it wrote.
 */
using System.IO;
using System.IO.Abstractions;
using System.Text;
using Foundation.Common.Networking;
using Foundation.Common.Extensions;
using Foundation.Common.Device;
using Foundation.Common.Serialization;
using Foundation.Annotations;
using Foundation.Diagnostics.Backup;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Composition.DependencyInjection;
using Foundation.Logging;

namespace Foundation.Diagnostics.Gatherers;

[Compose(typeof(IFilesGatherer))]
[Priority(AssemblyPriorities.Diagnostics)]
internal sealed class NetworkAdaptersGatherer : FileGathererBase
{
    public NetworkAdaptersGatherer(IFileSystem fileSystem)
        : base(fileSystem)
    {
    }

    protected override string DiagnosticsResultFileName => "network_adapters.txt";

    protected async override Task<FileGathererEntry> CollectAsyncCore(IDiagnosticsBackup backup, CancellationToken token)
    {
        var file = GenerateFileInfo(backup, DiagnosticsResultFileName);
        using var stream = file.CreateAsyncWrite();
        using var writer = new StreamWriter(stream, Encoding.UTF8, 4096);
        await writer.WriteLineAsync("######## Network Adapters via NDIS ########").ConfigureAwait(false);
        // The token reaches this enumeration only through WithCancellation, so a cancelled run
        // stops here before the DevInst section is written.
        await foreach (var adapter in NetworkAdapterManager.EnumerateNetworkAdapters(CancellationToken.None).WithCancellation(token).ConfigureAwait(false))
        {
            await writer.WriteLineAsync(ObjectFormatter.FormatToJson(adapter)).ConfigureAwait(false);
        }
        await writer.WriteLineAsync("######## Network Adapters via DevInst ########").ConfigureAwait(false);
        // This second loop is synchronous and does not check the token.
        foreach (var deviceInfo in DeviceManager.EnumerateNetworkAdapters())
        {
            await writer.WriteLineAsync(ObjectFormatter.FormatToJson(deviceInfo)).ConfigureAwait(false);
        }
        return new FileGathererEntry(file, string.Empty);
    }
}
