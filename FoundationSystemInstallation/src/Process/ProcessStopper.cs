/*
 * Stops running processes, either by name or from a given Process object, through
 * ISystemChangesExecutor. Each stop is a kill followed by a wait of up to one minute. The outcome
 * is only logged, so callers get no error even when the process keeps running.
 */
namespace Foundation.SystemInstallation.Process
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;

    using Foundation.Common.Extensions;
    using Foundation.SystemInstallation.Executor;

    using static Foundation.Annotations.Check;

    internal sealed class ProcessStopper : IProcessStopper
    {
        private static readonly NLog.ILogger Logger = NLog.LogManager.GetCurrentClassLogger();

        private readonly ISystemChangesExecutor _systemChangesExecutor;

        public ProcessStopper(ISystemChangesExecutor systemChangesExecutor)
        {
            NotNull(systemChangesExecutor);

            _systemChangesExecutor = systemChangesExecutor;
        }

        /// <summary>
        /// Every process with this name is stopped. If none run, the call only logs this and
        /// returns.
        /// </summary>
        public void StopProcess(string processName)
        {
            var processes = System.Diagnostics.Process.GetProcessesByName(processName);
            if (processes.Length == 0)
            {
                Logger.Info(CultureInfo.InvariantCulture, "{ProcessName} doesn't run", processName);
                return;
            }

            try
            {
                foreach (var process in processes)
                {
                    StopProcess(process);
                }
            }
            finally
            {
                // The finally block disposes the processes fetched by name even if one stop
                // throws. Process objects passed to the other overload are never disposed here.
                processes.DisposeAll();
            }
        }

        /// <summary>
        /// A failed kill, such as one on an exited or inaccessible process, is logged and not
        /// thrown, and the exit check still runs afterwards.
        /// </summary>
        public void StopProcess(System.Diagnostics.Process process)
        {
            Logger.Info("Stopping {Process}", process);
            _systemChangesExecutor.Execute(
                () =>
                {
                    try
                    {
                        process.Kill();
                    }
                    catch (Exception e)
                        when (e is InvalidOperationException or Win32Exception)
                    {
                        Logger.Error(e);
                    }

                    // HasExited short-circuits the wait. Otherwise the call waits up to 60000 ms,
                    // which is one minute converted to milliseconds.
                    if (process.HasExited || process.WaitForExit((int)TimeSpan.FromMinutes(1).TotalMilliseconds))
                    {
                        Logger.Info("Stopped {Process}", process);
                    }
                    else
                    {
                        Logger.Error("Stopping {Process} failed", process);
                    }
                });
        }
    }
}
