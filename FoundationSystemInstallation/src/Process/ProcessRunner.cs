/*
 * Starts an external command and waits a bounded time for its exit code. The command line is split
 * into an executable path and an argument string. The options can first stop every running process
 * whose main module is that same executable, and can stop the new process if it outlives the
 * timeout. Starting, waiting and stopping all go through ISystemChangesExecutor and
 * IProcessStopper. The caller gets -1 whenever no exit code was obtained.
 */
namespace Foundation.SystemInstallation.Process
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;

    using Foundation.Common.Extensions;
    using Foundation.SystemInstallation.Executor;

    using static Foundation.Annotations.Check;

    internal sealed class ProcessRunner : IProcessRunner
    {
        private static readonly NLog.ILogger Logger = NLog.LogManager.GetCurrentClassLogger();

        private readonly IProcessStopper _processStopper;

        private readonly ISystemChangesExecutor _systemChangesExecutor;

        public ProcessRunner(IProcessStopper processStopper, ISystemChangesExecutor systemChangesExecutor)
        {
            NotNull(processStopper);
            NotNull(systemChangesExecutor);

            _processStopper = processStopper;
            _systemChangesExecutor = systemChangesExecutor;
        }

        /// <summary>
        /// The result is the process exit code, or -1 if the timeout passed or if starting failed
        /// with FileNotFoundException or Win32Exception. A negative exit code is therefore
        /// indistinguishable from failure.
        /// </summary>
        public int RunProcess(string commandLine, TimeSpan timeout, ProcessRunOptions options)
        {
            (var fileName, var arguments) = SplitCommandLine(commandLine);

            try
            {
                if (options.HasFlag(ProcessRunOptions.KillBeforeStart))
                {
                    // ToArray enumerates every matching process before any is stopped. Each
                    // matching process stays open until DisposeAll runs in the finally block, even
                    // if stopping one of them throws.
                    var processesToKill = GetProcessesByFilePath(fileName).ToArray();
                    Logger.Info(CultureInfo.InvariantCulture, "Killing {ProcessCount} processe(s).", processesToKill.Count());
                    try
                    {
                        foreach (var p in processesToKill)
                        {
                            _processStopper.StopProcess(p);
                        }
                    }
                    finally
                    {
                        processesToKill.DisposeAll();
                    }
                }

                Logger.Info(CultureInfo.InvariantCulture, "Running command with arguments {CommandLine}", commandLine);

                // Nullable, so the code after the executor call can tell whether the lambda ran to
                // a normal exit.
                int? exitCode = default;
                _systemChangesExecutor.Execute(
                    () =>
                        {
                            using var process = System.Diagnostics.Process.Start(fileName, arguments);
                            // The timeout is converted to whole milliseconds; for example, 30
                            // seconds becomes 30000.
                            if (process.WaitForExit((int)timeout.TotalMilliseconds))
                            {
                                Logger.Info(CultureInfo.InvariantCulture, "Exit code: {ExitCode}", process.ExitCode);
                                exitCode = process.ExitCode;
                                return;
                            }

                            // On timeout, exitCode stays null, so RunProcess returns -1 whether or
                            // not the process is stopped.
                            Logger.Error("Process didn't exit after timeout of {Timeout}", timeout);
                            if (options.HasFlag(ProcessRunOptions.KillOnTimeout))
                            {
                                _processStopper.StopProcess(process);
                            }
                        });

                if (exitCode.HasValue)
                {
                    return exitCode.Value;
                }
            }
            catch (Exception e) when (e is FileNotFoundException || e is Win32Exception)
            {
                Logger.Error(e, "Error running {CommandLine}", commandLine);
            }

            return -1;
        }

        /// <summary>
        /// The first token is the executable. If it starts with a quote, the token ends at the next
        /// quote; otherwise it ends at the first space. For example, "\"C:\\a b\\x.exe\" /q" gives
        /// "C:\\a b\\x.exe" and " /q", and "setup.exe /q" gives "setup.exe" and "/q".
        /// </summary>
        private static (string, string) SplitCommandLine(string commandLine)
        {
            commandLine = commandLine.Trim();
            NotEmpty(commandLine);
            var quoteOrSpace = commandLine[0] == '"' ? '"' : ' ';
            var executableEnd = commandLine.IndexOf(quoteOrSpace, 1);
            if (executableEnd < 0)
            {
                // With no terminator, the whole line is the executable. For example, "setup.exe"
                // gives an end index of 8 and an empty argument string.
                executableEnd = commandLine.Length - 1;
            }

            var commandWithoutQuotes = commandLine.Substring(0, executableEnd + 1).Replace("\"", string.Empty).TrimEnd();
            return (commandWithoutQuotes, commandLine.Substring(executableEnd + 1));
        }

        /// <summary>
        /// Lazily yields running processes whose main module path equals path, ignoring case.
        /// Processes that don't match are disposed here; the caller owns and must dispose the ones
        /// yielded.
        /// </summary>
        internal static IEnumerable<System.Diagnostics.Process> GetProcessesByFilePath(string path)
        {
            foreach (var process in System.Diagnostics.Process.GetProcesses())
            {
                System.Diagnostics.Process? matchingProcess = null;
                try
                {
                    // Reading MainModule can fail for protected, inaccessible or already exited
                    // processes. Such processes are treated as non-matching.
                    if (process.MainModule.FileName.Equals(path, StringComparison.OrdinalIgnoreCase))
                    {
                        matchingProcess = process;
                    }
                }
                catch (Exception e) when (
                    e is Win32Exception
                    or PlatformNotSupportedException
                    or InvalidOperationException)
                {
                    // some processes' options are not readable, such as WinInit or iexplore;
                    // in these cases we simply do not return the process
                }

                if (matchingProcess != null)
                {
                    yield return matchingProcess;
                }
                else
                {
                    process.Dispose();
                }
            }
        }
    }
}
