/*
 * Starts an external program through the process launcher, using the Process, CmdArgs and Timeout
 * properties, all of which are required. It reports Success once the launcher's Run call returns.
 */
using System.ComponentModel.Composition;
using System.Globalization;
using Calvotor.Sdk.Setup.Actions;
using Calvotor.Sdk.Setup.Actions.Process;
using ActionResult = Microsoft.Deployment.WindowsInstaller.ActionResult;

namespace Calvotor.Sdk.Setup.Actions.Actions.Process;

[Export(typeof(ICustomAction))]
[ExportMetadata("Name", "LaunchProcess")]
internal sealed class LaunchProcessAction : CustomActionBase
{
    private readonly IProcessLauncher _launcher;

    public LaunchProcessAction(
        IPropertiesResolver propertiesResolver,
        IProcessLauncher launcher,
        ILogger logger
    ) : base(logger, propertiesResolver)
    {
        _launcher = launcher;
    }

    protected override ActionResult ExecuteCore()
    {
        if (
            !TryGetProperty("Process", out string process) ||
            !TryGetProperty("CmdArgs", out string cmdArgs) ||
            !TryGetProperty("Timeout", out string timeoutStr)
        )
        {
            return ActionResult.Failure;
        }
        // Timeout must be a plain integer in invariant format, for example "30000". A missing
        // property returns Failure, but text such as "30s" makes int.Parse throw instead.
        int timeout = int.Parse(timeoutStr, CultureInfo.InvariantCulture);

        Logger.Log("Starting process {0} with arguments '{1}' and timeout {2}", process, cmdArgs, timeout);
        _launcher.Run(process, cmdArgs, timeout);
        return ActionResult.Success;
    }
}
