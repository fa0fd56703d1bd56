/*
 * Kills every running process whose name matches the Process property and logs each attempt. The
 * action fails only when a kill throws something other than InvalidOperationException.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using Calvotor.Sdk.Setup.Actions;
using WixSharp;
using ActionResult = Microsoft.Deployment.WindowsInstaller.ActionResult;

namespace Calvotor.Sdk.Setup.Actions.Actions.Process;

[Export(typeof(ICustomAction))]
[ExportMetadata("Name", "KillProcess")]
internal class KillProcessAction : CustomActionBase
{
    public KillProcessAction(
        ILogger logger,
        IPropertiesResolver propertiesResolver
    ) : base(logger, propertiesResolver)
    {
    }

    protected override ActionResult ExecuteCore()
    {
        if (!TryGetProperty("Process", out string processName))
        {
            return ActionResult.Failure;
        }

        Logger.Log("Killing processes with name {0} ...", processName);

        bool hadErrors = false;
        // GetProcessesByName expects the name without its extension, for example "app" for
        // app.exe. No match gives an empty array, and the action ends with Success.
        System.Diagnostics.Process[] processesToKill = System.Diagnostics.Process.GetProcessesByName(processName);
        try
        {
            Logger.Log("Found {0} processes", processesToKill.Length);
            foreach (System.Diagnostics.Process process in processesToKill)
            {
                try
                {
                    process.Kill();
                    Logger.Log("Killed process {0}", process.ProcessName);

                }
                catch (InvalidOperationException ex)
                {
                    // A process that has already exited throws InvalidOperationException. That is
                    // logged but not counted as an error.
                    Logger.Log("Failed to kill process {0}. Maybe the process does not exist : {1}", process.ProcessName, ex.Message);
                }
                catch (Exception ex)
                {
                    Logger.Log("Failed to kill process {0} : {1}", process.ProcessName, ex.Message);
                    // Any other exception, such as access being denied, marks the action as
                    // failed, but the loop still goes on to the remaining processes.
                    hadErrors = true;
                }
            }
        }
        finally
        {
            // Each Process object holds a handle, so all of them are disposed here even if the
            // loop throws.
            processesToKill.ForEach(p => p.Dispose());
        }

        return hadErrors
            ? ActionResult.Failure
            : ActionResult.Success;
    }
}
