/*
 * Asks the self-protection manager for a bypass as a step of its own and turns the boolean answer
 * into the action result: true gives Success, while false is logged and gives Failure. The copy,
 * move, remove and registry actions also request a bypass, but they do not check the answer.
 */
using System.ComponentModel.Composition;
using Calvotor.Sdk.Setup.Actions;
using Calvotor.Sdk.Setup.Actions.Actions.IO;
using Calvotor.Sdk.Setup.Actions.SelfProtection;
using ActionResult = Microsoft.Deployment.WindowsInstaller.ActionResult;

namespace Calvotor.Sdk.Setup.Actions.Actions;

[Export(typeof(ICustomAction))]
[ExportMetadata("Name", "RequestProtectionBypass")]
internal class RequestProtectionBypassAction : CustomActionBase
{
    private readonly ISelfProtectionManager _selfProtectionManager;

    public RequestProtectionBypassAction(
        ILogger logger, 
        IPropertiesResolver propertiesResolver,
        ISelfProtectionManager selfProtectionManager
    ) : base(logger, propertiesResolver)
    {
        _selfProtectionManager = selfProtectionManager;
    }
    protected override ActionResult ExecuteCore()
    {
        Logger.Log("Requesting protection bypass ...");
        if (!_selfProtectionManager.RequestProtectionBypass())
        {
            Logger.Log("Failed to request protection bypass");
            return ActionResult.Failure;
        }
        return ActionResult.Success;
    }
}
