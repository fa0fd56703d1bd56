/*
 * Concrete RemoveFile action. The base class checks Source, handles the bypass and the reboot
 * flag, and confirms the file exists; this class then performs the deletion through the
 * file-system manager.
 */
using System.ComponentModel.Composition;
using Calvotor.Sdk.Setup.Actions;
using Calvotor.Sdk.Setup.Actions.IO;
using Calvotor.Sdk.Setup.Actions.SelfProtection;
using ActionResult = Microsoft.Deployment.WindowsInstaller.ActionResult;

namespace Calvotor.Sdk.Setup.Actions.Actions.IO;

[Export(typeof(ICustomAction))]
[ExportMetadata("Name", "RemoveFile")]
internal class RemoveFileAction : RemoveFileActionBase
{
    private readonly IPropertiesResolver _propertiesResolver;
    private readonly IFileSystemManager _fileSystemManager;

    public RemoveFileAction(
        ILogger logger,
        IPropertiesResolver propertiesResolver, 
        ISelfProtectionManager selfProtectionManager,
        IFileSystemManager fileSystemManager) : base(logger, propertiesResolver, selfProtectionManager)
    {
        _propertiesResolver = propertiesResolver;
        _fileSystemManager = fileSystemManager;
    }

    /// <summary>
    /// Called only after the base has confirmed that the file exists.
    /// </summary>
    protected override ActionResult RemoveFile(string filePath, bool scheduleRemoveAfterReboot)
    {
        // The reboot flag is forwarded unchanged, and Success is reported once the call returns.
        _fileSystemManager.DeleteFile(filePath, scheduleRemoveAfterReboot);
        return ActionResult.Success;
    }
}
