/*
 * Launches a client executable located beside the running assembly, passing it the given
 * arguments. In an interactive session it starts the process directly; otherwise it hands the
 * launch to ProcessExtensions.StartProcessAsCurrentUser. Any launch failure is logged with the
 * path and rethrown to the caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Foundation.Composition;
using Foundation.Common.Process;
using NLog;
using System.ComponentModel.Composition;

namespace Suite.Service.ServiceProcess
{
    /// <summary>
    /// Provides the service to launch application client.
    /// </summary>
    [Export(typeof(IClientLauncherService))]
    internal sealed class ClientLauncherService : IClientLauncherService
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        public void StartInUserSession(params string[] args)
        {
            var currentDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // The executable is resolved relative to this assembly's folder, so a null directory
            // leaves nothing to combine with and the launch is refused.
            if (currentDirectory == null)
                throw new InvalidOperationException(@"Can't launch application client.");

            var path = Path.Combine(currentDirectory, @"Selrebex.Extensions.SuiteSDK.exe");
            // Arguments are joined with single spaces and no quoting, e.g. {"a b", "c"} becomes "a
            // b c".
            var arguments = string.Join(@" ", args);

            Logger.Trace("Is about to start internal client '{0}' with arguments '{1}'.", path, arguments);
            try
            {
                // UserInteractive is false in a non-interactive host such as a service, which
                // takes the other branch.
                if (Environment.UserInteractive)
                {
                    // The using block only disposes the Process handle; the started client keeps
                    // running and is not waited for.
                    using (Process.Start(new ProcessStartInfo(path, arguments) { UseShellExecute = false }))
                    {
                    }
                }
                else
                {
                    ProcessExtensions.StartProcessAsCurrentUser(path, arguments);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Can't start Nasos with path '{0}'.", path);
                // A bare throw keeps the original exception and stack trace for the caller.
                throw;
            }
        }
    }
}
