/*
 * Move action exported under the name MoveFile. All of its work is in MoveFileActionBase; this
 * class only fixes the overwrite flag to false.
 */
using System.ComponentModel.Composition;
using Calvotor.Sdk.Setup.Actions;
using Calvotor.Sdk.Setup.Actions.IO;
using Calvotor.Sdk.Setup.Actions.SelfProtection;
using ActionResult = Microsoft.Deployment.WindowsInstaller.ActionResult;

namespace Calvotor.Sdk.Setup.Actions.Actions.IO;

[Export(typeof(ICustomAction))]
[ExportMetadata("Name", "MoveFile")]
internal class MoveFileAction : MoveFileActionBase
{
    public MoveFileAction(
        ILogger logger,
        IPropertiesResolver propertiesResolver, 
        IFileSystemManager fileSystemManager, 
        ISelfProtectionManager selfProtectionManager) 
        : base(logger, propertiesResolver, fileSystemManager, selfProtectionManager)
    {
    }

    /// <summary>
    /// Handed to MoveFile as its third argument. MoveFileForce is the same action with true.
    /// </summary>
    protected override bool Overwrite => false;
}
