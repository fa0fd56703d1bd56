using System.Diagnostics;
using System.IO;
using Foundation.Annotations;
using NLog;

namespace Foundation.Common.Process
{
    public sealed class ProcessManager : IProcessManager
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        public IProcess? Start(ProcessStartInfo startInfo)
        {
            Check.NotNull(startInfo, nameof(startInfo));

            // The arguments are logged as given.
            Logger.Debug("Starting {0} {1}", startInfo.FileName, startInfo.Arguments);
            var process = System.Diagnostics.Process.Start(startInfo);
            // Process.Start returns null when no new process was started, for instance when the
            // shell hands a document to an application already running.
            return process == null ? null : new ProcessWrapper(process);
        }

        public IProcess GetProcessById(int processId, string caller)
        {
            Logger.Debug("{0} looks up process {1}", caller, processId);
            // Process.GetProcessById throws ArgumentException when no process has that id, as
            // IProcessManager documents.
            return new ProcessWrapper(System.Diagnostics.Process.GetProcessById(processId));
        }

        /// <summary>
        /// Each member forwards to Process, so its exceptions pass through unchanged: ExitCode
        /// before exit and StandardOutput without redirection both throw.
        /// </summary>
        private sealed class ProcessWrapper : IProcess
        {
            private readonly System.Diagnostics.Process _process;

            public ProcessWrapper(System.Diagnostics.Process process)
            {
                _process = process;
            }

            public int Id => _process.Id;

            public int ExitCode => _process.ExitCode;

            public bool HasExited => _process.HasExited;

            public StreamReader StandardOutput => _process.StandardOutput;

            public StreamReader StandardError => _process.StandardError;

            public void Kill() => _process.Kill();

            public bool WaitForExit(int milliseconds) => _process.WaitForExit(milliseconds);

            /// <summary>
            /// Frees the Process object's resources; the process itself keeps running.
            /// </summary>
            public void Dispose() => _process.Dispose();
        }
    }
}
