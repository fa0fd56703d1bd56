/*
 * Move action exported as MoveFileForce. It is identical to MoveFile except that it hands true as
 * the overwrite flag to the shared base logic.
 */
using System.ComponentModel.Composition;
using Calvotor.Sdk.Setup.Actions;
using Calvotor.Sdk.Setup.Actions.IO;
using Calvotor.Sdk.Setup.Actions.SelfProtection;
using ActionResult = Microsoft.Deployment.WindowsInstaller.ActionResult;

namespace Calvotor.Sdk.Setup.Actions.Actions.IO;

[Export(typeof(ICustomAction))]
[ExportMetadata("Name", "MoveFileForce")]
internal class MoveFileForceAction : MoveFileActionBase
{
    public MoveFileForceAction(
        ILogger logger,
        IPropertiesResolver propertiesResolver, 
        IFileSystemManager fileSystemManager, 
        ISelfProtectionManager selfProtectionManager) 
        : base(logger, propertiesResolver, fileSystemManager, selfProtectionManager)
    {
    }

    /// <summary>
    /// This is the only difference from MoveFileAction; everything else runs in
    /// MoveFileActionBase.ExecuteCore.
    /// </summary>
    protected override bool Overwrite => true;
}
