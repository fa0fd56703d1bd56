/*
 * Builds a plain-text state report and saves it as one file inside a diagnostics backup.
 * CollectAsyncCore writes four sections in a fixed order: four named diagnostic services, services
 * matched by name pattern, processes reported for "Agito", and processes matched by name pattern.
 * Each section is a LevelElement tree whose ToString output becomes the text. The pattern-matched
 * sections come from lazy iterators that fetch every service or process, yield the matches, and
 * dispose the fetched array once enumeration ends.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.ServiceProcess;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Common.Extensions;
using Foundation.Diagnostics;
using Foundation.Diagnostics.Backup;
using Foundation.Diagnostics.Gatherers;

namespace Suite.Diagnostics.Gatherers
{
    internal sealed class SuiteComponentsStateGatherer : FileGathererBase
    {
        protected override string DiagnosticsResultFileName => "SuiteComponentsState.txt";

        public SuiteComponentsStateGatherer(IFileSystem fileSystem) : base(fileSystem)
        {
        }

        /// <summary>
        /// Sections are separated by one blank line, with none after the last. The entry is
        /// returned with an empty string as its second argument.
        /// </summary>
        protected override async Task<FileGathererEntry> CollectAsyncCore(IDiagnosticsBackup backup, CancellationToken token)
        {
            var diagnosticsFile = GenerateFileInfo(backup, DiagnosticsResultFileName);
            // The writer is declared after the stream, so it is disposed first and flushes its
            // 4096-char buffer into the still-open stream. Reversing these declarations would drop
            // buffered text.
            using var fileAsyncWrite = diagnosticsFile.CreateAsyncWrite();
            using var writer = new StreamWriter(fileAsyncWrite, Encoding.UTF8, 4096);

            await writer.WriteLineAsync(GetDiagnosticsState().ToString()).ConfigureAwait(false);
            await writer.WriteLineAsync().ConfigureAwait(false);

            await writer.WriteLineAsync(GetServicesState().ToString()).ConfigureAwait(false);
            await writer.WriteLineAsync().ConfigureAwait(false);

            await writer.WriteLineAsync(GetProcessState().ToString()).ConfigureAwait(false);
            await writer.WriteLineAsync().ConfigureAwait(false);

            await writer.WriteLineAsync(GetLoadedModulesState().ToString()).ConfigureAwait(false);

            return new FileGathererEntry(diagnosticsFile, string.Empty);
        }

        /// <summary>
        /// Checks each of the four fixed service names through GathererHelper, in a fixed order,
        /// under one heading.
        /// </summary>
        private static LevelElement GetDiagnosticsState()
        {
            var diagnosticsState = new LevelElement("Diagnostic tool state");

            diagnosticsState.AddSubElement(GathererHelper.GetServiceState("DiagAPIService"));
            diagnosticsState.AddSubElement(GathererHelper.GetServiceState("DPProvider"));
            diagnosticsState.AddSubElement(GathererHelper.GetServiceState("SdpResultUploader"));
            diagnosticsState.AddSubElement(GathererHelper.GetServiceState("FileSystemWatcher"));

            return diagnosticsState;
        }

        private static LevelElement GetServicesState()
        {
            var services = new LevelElement("Suite components state");

            // The foreach disposes the iterator even if AddSubElement throws, so the iterator's
            // finally block still releases the controllers.
            foreach (var el in GetGlobalServicesState())
            {
                services.AddSubElement(el);
            }

            return services;
        }

        private static LevelElement GetProcessState()
        {
            var processes = new LevelElement("Suite components process state");
            foreach (var el in GathererHelper.GetProcessState("Agito"))
            {
                processes.AddSubElement(el);
            }

            return processes;
        }

        private static LevelElement GetLoadedModulesState()
        {
            var modules = new LevelElement("Suite modules state");
            foreach (var el in GetLoadedModulesStateInternal())
            {
                modules.AddSubElement(el);
            }

            return modules;
        }

        /// <summary>
        /// The iterator body, including GetServices, runs only when enumeration starts. The finally
        /// block runs after the last match or when the caller stops early. It disposes every
        /// fetched controller, not only the matched ones.
        /// </summary>
        private static IEnumerable<LevelElement> GetGlobalServicesState()
        {
            var allServices = ServiceController.GetServices();
            try
            {
                foreach (var service in allServices.Where(p => SuiteServicesRegex(p.ServiceName)))
                {
                    var element = new LevelElement(service.ServiceName);
                    GathererHelper.PrintServiceState(element, service);
                    yield return element;
                }
            }
            finally
            {
                allServices.DisposeAll();
            }
        }

        private static IEnumerable<LevelElement> GetLoadedModulesStateInternal()
        {
            // Like the service iterator, this fetches all processes, yields those with a matching
            // name, and disposes the whole array in finally.
            var allProcesses = Process.GetProcesses();
            try
            {
                foreach (var process in allProcesses.Where(p => SuiteProcessesRegex(p.ProcessName)))
                {
                    var element = new LevelElement(process.ProcessName);
                    GathererHelper.PrintProcessState(element, process);
                    yield return element;
                }
            }
            finally
            {
                allProcesses.DisposeAll();
            }
        }

        /// <summary>
        /// The pattern is unanchored and case-sensitive, so any service name containing a match
        /// qualifies. The unescaped dot matches any character, so both "Everything.Agito" and
        /// "Everything_Agito" qualify.
        /// </summary>
        private static bool SuiteServicesRegex(string serviceName)
        {
            return Regex.IsMatch(serviceName, "Aura|Everything.Agito|DCBaaS");
        }

        /// <summary>
        /// This is an unanchored substring match, so a name such as "MyDiagnosticHost" also
        /// qualifies.
        /// </summary>
        private static bool SuiteProcessesRegex(string processName)
        {
            return Regex.IsMatch(processName, "Aura|Diagnostic");
        }
    }
}
