/*
 * Writes one line per installed package, found through an asynchronous WMI query, into a UTF-8
 * file named win-packages.txt inside a diagnostics backup. The static constructor registers how a
 * query result becomes a WinProduct before any instance runs a query. CollectAsyncCore then
 * streams the results straight into the file, so the full list is never held in memory, and it
 * returns the file as its entry.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Management;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Common.Extensions;
using Foundation.Common.Instrumentation;
using Foundation.Diagnostics.Backup;

namespace Foundation.Diagnostics.Gatherers {
    internal sealed class InstalledAppsGatherer : FileGathererBase {
        static InstalledAppsGatherer() {
            // Each cast unboxes, so a value that is present must be boxed as exactly that type. An
            // absent or null property falls back to 0 or an empty string.
            WmiClassFactory<WinProduct>.RegisterTypeFactory(c => new WinProduct() {
                    AssignmentType = (ushort)(c["AssignmentType"] ?? (ushort)0),
                    Caption = (string)c["Caption"] ?? string.Empty,
                    Description = (string)c["Description"] ?? string.Empty,
                    InstallLocation = (string)c["InstallLocation"] ?? string.Empty,
                    InstallState = (short)(c["InstallState"] ?? (short)0),
                    Language = (string)c["Language"] ?? string.Empty,
                    Name = (string)c["Name"] ?? string.Empty,
                    Vendor = (string)c["Vendor"] ?? string.Empty,
                    Version = (string)c["Version"] ?? string.Empty
                }
            );
        }

        public InstalledAppsGatherer(IFileSystem fileSystem) : base(fileSystem) { }
        protected override string DiagnosticsResultFileName => "win-packages.txt";

        protected override async Task<FileGathererEntry> CollectAsyncCore(IDiagnosticsBackup backup, CancellationToken token) {
            var fileInfo = this.GenerateFileInfo(backup, this.DiagnosticsResultFileName);

            using (var stream = fileInfo.CreateAsyncWrite()) {
                using (var stmw = new StreamWriter(stream, Encoding.UTF8, 4096)) {
                    var searcher = new AsyncManagementObjectSearcher<WinProduct>();
                    await using (searcher.ConfigureAwait(false)) {
                        // Cancelling the token ends this loop with an exception. The using blocks
                        // still dispose the searcher, then the writer, which flushes any buffered
                        // lines, and then the stream.
                        await foreach (var pkg in searcher.Get().WithCancellation(token).ConfigureAwait(false)) {
                            await stmw.WriteLineAsync(pkg.ToString()).ConfigureAwait(false);
                        }
                    }
                }
            }

            return new FileGathererEntry(fileInfo, string.Empty);
        }
    }
}
