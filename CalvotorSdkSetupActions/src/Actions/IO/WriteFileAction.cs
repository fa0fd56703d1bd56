/*
 * Creates an empty file at Dest if none is there. An existing file is left untouched and reported
 * as NotExecuted.
 */
using System.ComponentModel.Composition;
using System.IO.Abstractions;
using ActionResult = Microsoft.Deployment.WindowsInstaller.ActionResult;

namespace Calvotor.Sdk.Setup.Actions.Actions.IO
{
    [Export(typeof(ICustomAction))]
    [ExportMetadata("Name", "WriteFile")]
    internal class WriteFileAction : CustomActionBase
    {
        private readonly IFileSystem _fileSystem;

        public WriteFileAction(
            ILogger logger,
            IPropertiesResolver propertiesResolver,
            IFileSystem fileSystem
        )
            : base(logger, propertiesResolver)
        {
            _fileSystem = fileSystem;
        }

        protected override ActionResult ExecuteCore()
        {
            if (!TryGetProperty("Dest", out string destFile))
            {
                return ActionResult.Failure;
            }

            if (_fileSystem.File.Exists(destFile))
            {
                Logger.Log("File '{0}' already exists. Nothing was created", destFile);
                return ActionResult.NotExecuted;
            }

            // CreateText opens the file, and the using block disposes the writer at once, so the
            // file is created and closed with nothing written. A missing parent folder makes
            // CreateText throw instead of returning a result.
            using (_fileSystem.File.CreateText(destFile))
            {
                return ActionResult.Success;
            }
        }
    }
}
