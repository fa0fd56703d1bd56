/*
 * Finds a diagnostics executable in the application's base directory and starts it, either
 * detached or awaited. Subclasses name the executable, and each instance computes its full path
 * once and caches it. ReportAsync writes an exception as JSON to a temp file, passes a crash flag
 * and that path to the tool, and awaits its exit. LaunchAndWaitAsync throws TimeoutException when
 * the tool outlasts WaitProcessTimeout, and InvalidOperationException when it exits with a
 * non-zero code.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using Foundation.ErrorTracking;
using Foundation.Common.Threading;

using Newtonsoft.Json;

namespace Foundation.Diagnostics.Launcher
{
    public abstract class DiagnosticsLauncherBase : IDiagnosticsLauncher
    {
        /// <summary>
        /// Reads the cached path, so the first call also resolves it.
        /// </summary>
        public bool IsAvailable => File.Exists(DiagnosticsAppPath);

        protected abstract string DiagnosticsToolProcessName
        {
            get;
        }

        /// <summary>
        /// Five minutes unless a subclass overrides it; LaunchAndWaitAsync uses it as the
        /// cancellation delay.
        /// </summary>
        protected virtual TimeSpan WaitProcessTimeout => _defaultWaitProcessTimeout;

        private readonly static string? _currentDirectory;

        private string? _diagnosticsAppPath;

        private readonly TimeSpan _defaultWaitProcessTimeout = TimeSpan.FromMinutes(5);

        private string DiagnosticsAppPath
        {
            // Resolved on first use. The cache is never left null, because GetDiagnosticsToolPath
            // either returns a combined path or throws.
            get => _diagnosticsAppPath ?? (_diagnosticsAppPath = GetDiagnosticsToolPath());
        }

        static DiagnosticsLauncherBase()
        {
            _currentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// Only an exited process is judged. A still-running process passes silently, and any exit
        /// code other than zero becomes an InvalidOperationException carrying that code.
        /// </summary>
        private static void CheckProcessExitCode(Process process)
        {
            if (!process.HasExited)
            {
                return;
            }

            if (process.ExitCode != 0)
            {
                throw new InvalidOperationException($"Diagnostic tool crashed with {process.ExitCode} code.");
            }
        }

        private string GetDiagnosticsToolPath()
        {
            string? currentDirectory = _currentDirectory;
            if (currentDirectory == null)
            {
                throw new InvalidOperationException("Path to diagnostics apps isn't defined.");
            }

            // For example, a base directory of C:\App\ and a tool name of Diag.exe give
            // C:\App\Diag.exe.
            return Path.Combine(Path.GetFullPath(currentDirectory), DiagnosticsToolProcessName);
        }

        public Task ReportErrorAsync(Exception exception)
            => ReportAsync(exception, isCrash: false);

        public Task ReportCrashAsync(Exception exception)
            => ReportAsync(exception, isCrash: true);

        public async Task ReportAsync(Exception exception, bool isCrash)
        {
            if (!IsAvailable)
            {
                throw new InvalidOperationException("Diagnostic tool is not available.");
            }

            string exceptionJson = JsonConvert.SerializeObject(exception.ToExceptionInfo());
            string temporaryFile = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.json");
            File.WriteAllText(temporaryFile, exceptionJson);

            // The tool receives two arguments: 1 or 0 for the crash flag, then the quoted JSON
            // path, for example 1 "<temp>\<guid>.json".
            int isCrashInt = isCrash ? 1 : 0;

            await LaunchAndWaitAsync($"{isCrashInt} \"{temporaryFile}\"").ConfigureAwait(false);
        }

        public void LaunchDiagnosticApp(bool asAdmin = false)
        {
            ProcessStartInfo startInfo = new() { FileName = DiagnosticsAppPath };
            if (asAdmin)
            {
                startInfo.Verb = "runas";
            }

            // The process is only checked for having started. It is not waited on, and the using
            // block disposes the Process object right away.
            using var process = Process.Start(startInfo);
            if (process == null)
            {
                throw new InvalidOperationException("Process isn't started.");
            }
        }

        public async Task LaunchAndWaitAsync(string? arguments = null, bool asAdmin = false)
        {
            var startInfo = new ProcessStartInfo
            {
                Arguments = arguments,
                FileName = DiagnosticsAppPath,
                UseShellExecute = false
            };

            if (asAdmin)
            {
                startInfo.Verb = "runas";
            }

            var process = Process.Start(startInfo);

            try
            {
                if (process == null)
                {
                    throw new InvalidOperationException("Process isn't started.");
                }

                // The Exited event is raised only with this set, and the wait below depends on
                // that event.
                process.EnableRaisingEvents = true;

                // If the tool has already finished, its exit code is checked at once instead of
                // waiting on its Exited event.
                if (process.HasExited)
                {
                    CheckProcessExitCode(process);
                    return;
                }

                using var waitForConnectionToken = new CancellationTokenSource();
                try
                {
                    waitForConnectionToken.CancelAfter(WaitProcessTimeout);

                    await TaskServices.WaitForEventAsync(
                        handler => process.Exited += handler,
                        handler => process.Exited -= handler,
                        waitForConnectionToken.Token
                    )
                       .ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    // Cancellation here can only come from the timer, so it is reported as a
                    // timeout.
                    throw new TimeoutException($"Tool didn't complete in time.");
                }

                CheckProcessExitCode(process);
            }
            finally
            {
                // Runs on every path, including the exceptions thrown above.
                process?.Dispose();
            }
        }
    }
}
