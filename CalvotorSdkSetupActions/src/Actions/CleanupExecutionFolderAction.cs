/*
 * Deletes the temporary folder whose path is stored in the ExecutionFolder property, the folder
 * that InitializeExecutionFolderAction creates and records.
 */
using Calvotor.Sdk.Setup.Actions.IO;
using Microsoft.Deployment.WindowsInstaller;

namespace Calvotor.Sdk.Setup.Actions.Actions
{
    internal class CleanupExecutionFolderAction
        : CustomActionBase
    {
        private readonly IFileSystemManager _fileSystemManager;

        public CleanupExecutionFolderAction(ILogger logger,
            IPropertiesResolver propertiesResolver,
            IFileSystemManager fileSystemManager)
            : base(logger, propertiesResolver)
        {
            _fileSystemManager = fileSystemManager;
        }

        protected override ActionResult ExecuteCore()
        {
            // A missing or whitespace-only property ends the step as NotExecuted, and nothing is
            // deleted.
            if (!TryGetProperty("ExecutionFolder", out var folderPath))
            {
                return ActionResult.NotExecuted;
            }

            // With ignoreException false, a failed delete throws, and Execute in the base class
            // then logs it and reports Failure.
            _fileSystemManager.DeleteFolder(folderPath, ignoreException: false);
            return ActionResult.Success;
        }
    }
}
