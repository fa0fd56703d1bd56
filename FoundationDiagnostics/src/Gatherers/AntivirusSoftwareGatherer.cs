/*
 * Queries the Windows Security Center WMI namespace for registered antivirus products and writes
 * each product's display name, one per line, to a UTF-8 text file in the diagnostics backup.
 * CollectAsyncCore creates the file first. The asynchronous searcher then streams results until it
 * runs out or the token is cancelled. The returned entry points at the file and passes an empty
 * string.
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

namespace Foundation.Diagnostics.Gatherers
{
    internal sealed class AntivirusSoftwareGatherer : FileGathererBase
    {
        /// <summary>
        /// SecurityCenter2 is the WMI namespace where Windows Security Center lists registered
        /// antivirus products. Made on use, not in the type initializer, which would throw where
        /// WMI is missing (Mono).
        /// </summary>
        private static ManagementScope _managementScope => new("root\\SecurityCenter2");
        /// <summary>
        /// Like the scope, this is expression-bodied, so each access builds a new query for the
        /// AntiVirusProduct class.
        /// </summary>
        private static SelectQuery _query => new("AntiVirusProduct");

        public AntivirusSoftwareGatherer(IFileSystem fileSystem) : base(fileSystem)
        {

        }

        protected override string DiagnosticsResultFileName => "AntivirusInfo.txt";

        protected override async Task<FileGathererEntry> CollectAsyncCore(IDiagnosticsBackup backup, CancellationToken token)
        {
            IFileInfo fileInfo = GenerateFileInfo(backup, DiagnosticsResultFileName);

            using var stream = fileInfo.CreateAsyncWrite();
            using var writer = new StreamWriter(stream, Encoding.UTF8, 4096);

            var searcher = new AsyncManagementObjectSearcher(_managementScope, _query);

            // The searcher is disposed asynchronously when enumeration ends or throws, and this
            // happens before the writer and stream are disposed.
            await using (searcher.ConfigureAwait(false))
            {
                await foreach (ManagementBaseObject managementObject in searcher.Get().WithCancellation(token).ConfigureAwait(false))
                {
                    string? displayInfo = managementObject["displayName"]?.ToString();
                    // Products with no display name are skipped, so the file stays empty if none
                    // is registered or none has a name.
                    if (displayInfo.IsNullOrEmpty())
                    {
                        continue;
                    }

                    await writer.WriteLineAsync(displayInfo).ConfigureAwait(false);
                }
            }

            return new FileGathererEntry(fileInfo, string.Empty);
        }
    }
}
