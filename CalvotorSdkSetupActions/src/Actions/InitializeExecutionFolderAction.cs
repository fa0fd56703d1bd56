/*
 * Creates a new, uniquely named folder under the temp path and stores its path in the
 * ExecutionFolder property, where CleanupExecutionFolderAction later finds it and deletes it.
 */
using System;
using System.IO.Abstractions;
using Microsoft.Deployment.WindowsInstaller;

namespace Calvotor.Sdk.Setup.Actions.Actions
{
    internal class InitializeExecutionFolderAction
        : CustomActionBase
    {
        private readonly IPropertiesResolver _propertiesResolver;
        private readonly IFileSystem _fileSystem;

        public InitializeExecutionFolderAction(ILogger logger,
            IPropertiesResolver propertiesResolver,
            IFileSystem fileSystem)
            : base(logger, propertiesResolver)
        {
            _propertiesResolver = propertiesResolver;
            _fileSystem = fileSystem;
        }

        protected override ActionResult ExecuteCore()
        {
            string executionFolder;
            // A new GUID is drawn until the combined path names no existing directory. The "B"
            // format wraps the GUID in braces, giving a path such as the temp path followed by
            // {0f8fa2b4-...}.
            do
            {
                executionFolder = _fileSystem.Path.Combine(_fileSystem.Path.GetTempPath(), Guid.NewGuid().ToString("B"));
            } while (_fileSystem.Directory.Exists(executionFolder));
            _fileSystem.Directory.CreateDirectory(executionFolder);
            // The property is written only after the directory exists, so a failed create leaves
            // ExecutionFolder unset and the base class reports Failure.
            _propertiesResolver["ExecutionFolder"] = executionFolder;
            return ActionResult.Success;
        }
    }
}
