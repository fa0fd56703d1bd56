/*
 * Starts the installed desktop application after setup and, when a start seems to succeed, waits
 * for its main window. The install folder comes from the default value of a product registry key,
 * and the executable sits in its bin subfolder. A start as the current user is tried first, with a
 * plain shell-execute start as fallback, and failures are logged instead of thrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

using Foundation.Annotations;
using Foundation.Common.Process;
using Foundation.Installer.Bootstrapper.Utilities;
using Foundation.Installer.Common;
using Foundation.Installer.Common.Logging;

namespace Suite.Installer.Bootstrapper.Services
{
    internal sealed class ProductLauncher : IProductLauncher
    {
        private readonly ILogger _logger;
        private readonly IRegistryKeyCatalog _registryKeyCatalog;

        public ProductLauncher(ILogger logger, IRegistryKeyCatalog registryKeyCatalog)
        {
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(registryKeyCatalog, nameof(registryKeyCatalog));

            _logger = logger;
            _registryKeyCatalog = registryKeyCatalog;
        }

        public void Launch()
        {
            _logger.Log("Try launch {0}", "UltraAV.App");

            try
            {
                var needToWaitProductForStart = false;

                // The catalog may return null; the null-conditional reads then yield an empty
                // path, which leads to the early return.
                using (var systemSoftwareProductKey = _registryKeyCatalog.OpenSystemSoftwareProductKey())
                {
                    var pathUltraAv = systemSoftwareProductKey?.GetValue(string.Empty)?.ToString();
                    if (string.IsNullOrEmpty(pathUltraAv))
                    {
                        _logger.Log("Unable to launch {0}, path not set",
                            "UltraAV.App");
                        return;
                    }

                    // E.g. a registry value of C:\Apps\X yields the executable under
                    // C:\Apps\X\bin.
                    var fileName = Path.Combine(pathUltraAv, "bin", "UltraAV.App.exe");
                    if (File.Exists(fileName))
                    {
                        _logger.Log("Try launch '{0}'", fileName);
                        try
                        {
                            _logger.Log("launching as current user");
                            // Any exception from this start drops to the plain ProcessStartInfo
                            // start below.
                            fileName.StartProcessAsCurrentUserExplorer();
                            needToWaitProductForStart = true;
                        }
                        catch (Exception e)
                        {
                            _logger.Log("Failed to start as current user, trying normal start: {0}", e.Message);
                            var startInfo = new ProcessStartInfo(fileName)
                            {
                                UseShellExecute = true
                            };

                            using (var process = Process.Start(startInfo))
                            {
                                if (process != null)
                                {
                                    void ProcessOnExited(object sender, EventArgs args)
                                    {
                                        var processSender = sender as Process;
                                        if (processSender == null)
                                            return;
                                        _logger.Log("Process '{0}' is exited with code: {1}", fileName, processSender.ExitCode);
                                        processSender.Exited -= ProcessOnExited;
                                    }

                                    process.Exited += ProcessOnExited;
                                    // The 100 ms wait separates a quick exit from a live process:
                                    // if the process is still running, the exit handler is removed
                                    // and the window wait is armed; if it exited in time, no wait
                                    // follows.
                                    if (!process.WaitForExit((int)TimeSpan.FromMilliseconds(100).TotalMilliseconds))
                                    {
                                        process.Exited -= ProcessOnExited;
                                        needToWaitProductForStart = true;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        _logger.Log("Unable launch '{0}', file did not exist", fileName);
                    }

                    // This flag is still false when the file was missing, or when the fallback
                    // process was null or ended within 100 ms.
                    if (!needToWaitProductForStart)
                        return;

                    // WindowHelper.WaitForWindow is given a 500 ms span and a 10 s span, so Launch
                    // may hold the caller for a while.
                    _logger.Log("Wait for launch '{0}'", "UltraAV.App");
                    // Wait when main window appear
                    WindowHelper.WaitForWindow("UltraAV",
                        TimeSpan.FromMilliseconds(500),
                        TimeSpan.FromSeconds(10));
                }
            }
            catch (Exception e)
            {
                // Exceptions from the launch steps, registry access included, are logged here
                // instead of reaching the caller.
                _logger.Log("Unable to {0}: {1}", nameof(Launch), e);
            }
        }
    }
}
