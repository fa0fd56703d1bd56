/*
 * Shared body of the MoveFile and MoveFileForce actions. It reads Source and Dest and, if asked,
 * requests a bypass from the self-protection manager. It then moves the file through the
 * file-system manager, using the overwrite flag that the subclass supplies.
 */
using System.ComponentModel.Composition;
using Calvotor.Sdk.Setup.Actions;
using Calvotor.Sdk.Setup.Actions.IO;
using Calvotor.Sdk.Setup.Actions.SelfProtection;
using ActionResult = Microsoft.Deployment.WindowsInstaller.ActionResult;

namespace Calvotor.Sdk.Setup.Actions.Actions.IO;

internal abstract class MoveFileActionBase : CustomActionBase
{
    private readonly IFileSystemManager _fileSystemManager;
    private readonly ISelfProtectionManager _selfProtectionManager;

    protected abstract bool Overwrite { get; }
    public MoveFileActionBase(
        ILogger logger,
        IPropertiesResolver propertiesResolver, 
        IFileSystemManager fileSystemManager,
        ISelfProtectionManager selfProtectionManager) : base(logger, propertiesResolver)
    {
        _fileSystemManager = fileSystemManager;
        _selfProtectionManager = selfProtectionManager;
    }

    protected override ActionResult ExecuteCore()
    {
        if (
            !TryGetProperty("Source", out string source) ||
            !TryGetProperty("Dest", out string destination)
            )
        {
            return ActionResult.Failure;
        }

        // Only the presence of the property matters; its value is discarded. The request comes
        // before the move, so any bypass that is granted is already in place when the file is
        // touched.
        if (TryGetProperty("SelfProtectionBypass", out _))
        {
            _selfProtectionManager.RequestProtectionBypass();
        }

        // Success is reported once MoveFile returns without throwing.
        _fileSystemManager.MoveFile(source, destination, Overwrite);
        return ActionResult.Success;
    }
}
