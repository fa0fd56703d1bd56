/*
 * Concrete RemoveFolder action. The base class checks Source, handles the bypass and the reboot
 * flag, and confirms the folder exists; this class then performs the deletion through the
 * file-system manager.
 */
using System.ComponentModel.Composition;
using Calvotor.Sdk.Setup.Actions.IO;
using Calvotor.Sdk.Setup.Actions.SelfProtection;
using ActionResult = Microsoft.Deployment.WindowsInstaller.ActionResult;

namespace Calvotor.Sdk.Setup.Actions.Actions.IO;

[Export(typeof(ICustomAction))]
[ExportMetadata("Name", "RemoveFolder")]
internal class RemoveFolderAction : RemoveFolderActionBase
{
    private readonly IPropertiesResolver _propertiesResolver;
    private readonly IFileSystemManager _fileSystemManager;

    public RemoveFolderAction(
        ILogger logger,
        IPropertiesResolver propertiesResolver, 
        IFileSystemManager fileSystemManager,
        ISelfProtectionManager selfProtectionManager
    ) : base(logger, propertiesResolver, selfProtectionManager)
    {
        _propertiesResolver = propertiesResolver;
        _fileSystemManager = fileSystemManager;
    }

    /// <summary>
    /// Called only for an existing folder. The reboot flag is forwarded unchanged, and Success is
    /// reported once the call returns.
    /// </summary>
    protected override ActionResult RemoveFolder(string filePath, bool scheduleRemoveAfterReboot)
    {
        _fileSystemManager.DeleteFolder(filePath, scheduleRemoveAfterReboot);
        return ActionResult.Success;
    }
}
