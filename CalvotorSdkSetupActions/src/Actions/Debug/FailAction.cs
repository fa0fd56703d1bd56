/*
 * Returns Failure every time and reads no properties, which lets an install sequence be forced to
 * fail at the step where this action is scheduled.
 */
using System.ComponentModel.Composition;
using Calvotor.Sdk.Setup.Actions;
using Calvotor.Sdk.Setup.Actions.Actions.IO;
using ActionResult = Microsoft.Deployment.WindowsInstaller.ActionResult;

namespace Calvotor.Sdk.Setup.Actions.Actions.Debug;

[Export(typeof(ICustomAction))]
[ExportMetadata("Name", "Fail")]
internal class FailAction : CustomActionBase
{
    public FailAction(
        ILogger logger,
        IPropertiesResolver propertiesResolver
    ) : base(logger, propertiesResolver)
    {
    }

    protected override ActionResult ExecuteCore()
    {
        return ActionResult.Failure;
    }
}
