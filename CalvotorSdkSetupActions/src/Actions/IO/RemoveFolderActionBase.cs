/*
 * Shared flow for folder removal. Source is required, a bypass is requested when
 * SelfProtectionBypass is present, and a missing folder gives NotExecuted. Otherwise the
 * subclass's RemoveFolder does the deletion, with a flag that is true when
 * ScheduleRemoveAfterReboot is present. ExecuteCore is sealed, so every subclass keeps this order.
 */
using System.ComponentModel.Composition;
using Calvotor.Sdk.Setup.Actions.IO;
using Calvotor.Sdk.Setup.Actions.SelfProtection;
using ActionResult = Microsoft.Deployment.WindowsInstaller.ActionResult;

namespace Calvotor.Sdk.Setup.Actions.Actions.IO;

internal abstract class RemoveFolderActionBase : CustomActionBase
{
    private readonly ISelfProtectionManager _selfProtectionManager;
    protected abstract ActionResult RemoveFolder(string filePath, bool scheduleRemoveAfterReboot);

    public RemoveFolderActionBase(
        ILogger logger, 
        IPropertiesResolver propertiesResolver,
        ISelfProtectionManager selfProtectionManager) : base(logger, propertiesResolver)
    {
        _selfProtectionManager = selfProtectionManager;
    }
    protected sealed override ActionResult ExecuteCore()
    {
        if (!TryGetProperty("Source", out string source))
        {
            return ActionResult.Failure;
        }

        bool scheduleRemoveAfterReboot;
        // The bypass is requested even when the folder later turns out not to exist.
        if (TryGetProperty("SelfProtectionBypass", out _))
        {
            _selfProtectionManager.RequestProtectionBypass();
        }

        // Checked with System.IO directly against the real disk, not through an injected
        // file-system abstraction.
        if (!System.IO.Directory.Exists(source))
        {
            Logger.Log("Folder {0} does not exist", source);
            return ActionResult.NotExecuted;
        }

        scheduleRemoveAfterReboot = TryGetProperty("ScheduleRemoveAfterReboot", out _);
        return RemoveFolder(source, scheduleRemoveAfterReboot);
    }
}
