/*
 * Deletes the channel directory whose path an earlier create or open action stored in
 * CommunicationChannel. It passes false as the same second argument that RemoveFolderAction fills
 * from ScheduleRemoveAfterReboot.
 */
using System.ComponentModel.Composition;
using System.IO.Abstractions;
using ActionResult = Microsoft.Deployment.WindowsInstaller.ActionResult;
using Calvotor.Sdk.Setup.Actions.IO;

namespace Calvotor.Sdk.Setup.Actions.Actions.Communication;

[Export(typeof(ICustomAction))]
[ExportMetadata("Name", "DestroyCommunicationChannel")]
internal class DestroyCommunicationChannelAction : CustomActionBase
{
    private readonly ILogger _logger;
    private readonly IFileSystemManager _fileSystemManager;

    public DestroyCommunicationChannelAction(
        ILogger logger, 
        IPropertiesResolver propertiesResolver, 
        IFileSystemManager fileSystemManager)  : base(logger, propertiesResolver)
    {
        _logger = logger;
        _fileSystemManager = fileSystemManager;
    }


    protected override ActionResult ExecuteCore()
    {
        // A missing channel path gives NotExecuted rather than Failure, so "nothing to remove" is
        // kept apart from a delete that went wrong.
        if (!TryGetProperty("CommunicationChannel", out string directory))
        {
            _logger.Log("Directory does not exist '{0}'", directory);
            return ActionResult.NotExecuted;
        }
        if (!_fileSystemManager.DeleteFolder(directory, false))
        {
            return ActionResult.Failure;
        }
        return ActionResult.Success;
    }
}
