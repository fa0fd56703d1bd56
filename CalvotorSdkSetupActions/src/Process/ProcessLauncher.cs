/*
 * Runs an external executable hidden and synchronously for the installer, copying each non-blank
 * line of its standard output and error into the log. The call waits up to the given timeout and
 * kills the process if it overruns. A timeout, a start failure or a non-zero exit code raises
 * InstallerException, and any other exception while launching is wrapped in one, so callers see a
 * single failure type.
 */
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace Calvotor.Sdk.Setup.Actions.Process
{
    internal sealed class ProcessLauncher : IProcessLauncher
    {
        private readonly ILogger _logger;

        public ProcessLauncher(ILogger logger)
        {
            _logger = logger;
        }

        public void Run(string file, string args, int timeoutMilliseconds)
        {
            // This check is outside the wrapping try, so a missing executable surfaces as
            // FileNotFoundException, not InstallerException.
            if (!File.Exists(file))
            {
                _logger.Log("No executable found '{0}'.", file);
                throw new FileNotFoundException("No executable found", file);
            }

            _logger.Log("Starting process '{0}' with arguments '{1}'", file, args);
            try
            {
                // Redirecting both streams requires UseShellExecute false; the lines are then read
                // asynchronously through the two event handlers.
                var startInfo = new ProcessStartInfo(file, args)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                };

                using var process = new System.Diagnostics.Process
                {
                    StartInfo = startInfo,
                    EnableRaisingEvents = true,
                };

                process.OutputDataReceived += HandleOutputDataReceived;
                process.ErrorDataReceived += HandleErrorDataReceived;

                try
                {
                    if (!process.Start())
                    {
                        _logger.Log("Failed to start process, last error is {0}", Marshal.GetLastWin32Error());
                        var message = $"Failed to start the process '{GetProcessFileName(process)}'.";
                        _logger.Log(message);
                        throw new InstallerException(message);
                    }

                    // Asynchronous reading can only begin after Start, and it keeps the pipes
                    // drained so the child does not block on a full pipe while this thread waits.
                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();

                    // For example, with 30000 and a child that runs 40 seconds, the wait returns
                    // false after 30 seconds, the child is killed and a timed-out
                    // InstallerException follows.
                    if (!process.WaitForExit(timeoutMilliseconds))
                    {
                        _logger.Log("Process is not finished in {0} milliseconds, going to kill it", timeoutMilliseconds);
                        try
                        {
                            process.Kill();
                        }
                        catch (Exception ex)
                        {
                            // A failed kill is only logged; the timeout exception is thrown either
                            // way.
                            _logger.Log("Failed to kill timed out process '{0}': {1}", GetProcessFileName(process), ex.Message);
                        }

                        throw new InstallerException($"Process '{GetProcessFileName(process)}' timed out");
                    }

                    var exitCode = process.ExitCode;
                    if (exitCode != 0)
                    {
                        throw new InstallerException($"Failed to run process '{GetProcessFileName(process)}'. Exit code: {exitCode}");
                    }

                    _logger.Log("Process '{0}' has finished with exit code: {1}", GetProcessFileName(process), exitCode);
                }
                finally
                {
                    // Handlers are detached in every outcome before the using declaration disposes
                    // the process.
                    process.OutputDataReceived -= HandleOutputDataReceived;
                    process.ErrorDataReceived -= HandleErrorDataReceived;
                }
            }
            catch (Exception ex) when (ex is not InstallerException)
            {
                // An InstallerException thrown above passes through as is; anything else, such as
                // a Win32Exception from Start, is logged and wrapped with the original as the
                // inner exception.
                _logger.Log("Failed to run process '{0}': {1}", file, ex.Message);
                throw new InstallerException(ex.Message, ex);
            }
        }

        private static string GetProcessFileName(System.Diagnostics.Process process)
        {
            return Path.GetFileName(process.StartInfo.FileName);
        }

        private void HandleErrorDataReceived(object sender, DataReceivedEventArgs eventArgs)
        {
            var process = (System.Diagnostics.Process)sender;
            var data = eventArgs.Data;
            // The final event of a stream carries null data, and blank lines add nothing to the
            // log, so both are dropped.
            if (!string.IsNullOrWhiteSpace(data))
            {
                _logger.Log("[{0}] Error: {1}", GetProcessFileName(process), data);
            }
        }

        private void HandleOutputDataReceived(object sender, DataReceivedEventArgs eventArgs)
        {
            var process = (System.Diagnostics.Process)sender;
            var data = eventArgs.Data;
            if (!string.IsNullOrWhiteSpace(data))
            {
                _logger.Log("[{0}] Output: {1}", GetProcessFileName(process), data);
            }
        }
    }
}
