/*
 * Makes sure the directory named by Dest exists, creating it, including any missing parent
 * folders, when it is absent.
 */
using System.ComponentModel.Composition;
using System.IO.Abstractions;
using Calvotor.Sdk.Setup.Actions;
using ActionResult = Microsoft.Deployment.WindowsInstaller.ActionResult;

namespace Calvotor.Sdk.Setup.Actions.Actions.IO;

[Export(typeof(ICustomAction))]
[ExportMetadata("Name", "EnsureFolderExists")]
internal class EnsureFolderExistsAction : CustomActionBase
{
    private readonly IFileSystem _fileSystem;

    public EnsureFolderExistsAction(
        ILogger logger,
        IPropertiesResolver propertiesResolver, 
        IFileSystem fileSystem) 
        : base(logger, propertiesResolver)
    {
        _fileSystem = fileSystem;
    }

    protected override ActionResult ExecuteCore()
    {
        if (!TryGetProperty("Dest", out string destFolder))
        {
            return ActionResult.Failure;
        }

        if (_fileSystem.Directory.Exists(destFolder))
        {
            // An existing folder gives NotExecuted rather than Success, so callers can tell that
            // nothing was created. A missing Dest property gives Failure.
            return ActionResult.NotExecuted;
        }

        _fileSystem.Directory.CreateDirectory(destFolder);
        return ActionResult.Success;
    }
}
