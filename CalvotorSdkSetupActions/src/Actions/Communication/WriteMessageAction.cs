/*
 * Writes the Buffer property as a message file, named by Message, inside the CommunicationChannel
 * directory; it is the counterpart of ReadMessage. Channel and message name are required. A
 * missing Buffer is written as an empty file rather than failing the action. Any file already at
 * that path is deleted first, and a failed delete fails the action before anything is written.
 */
using System;
using System.ComponentModel.Composition;
using Calvotor.Sdk.Setup.Actions;
using Calvotor.Sdk.Setup.Actions.IO;
using System.IO.Abstractions;
using ActionResult = Microsoft.Deployment.WindowsInstaller.ActionResult;

namespace Calvotor.Sdk.Setup.Actions.Actions.Communication {
    [Export(typeof(ICustomAction))]
    [ExportMetadata("Name", "WriteMessage")]
    internal class WriteMessageAction : CustomActionBase
    {
        private readonly ILogger _logger;
        private readonly IFileSystem _fileSystem;
        private readonly IFileSystemManager _fileSystemManager;

        public WriteMessageAction(
            ILogger logger,
            IPropertiesResolver propertiesResolver, 
            IFileSystem fileSystem,
            IFileSystemManager fileSystemManager)  : base(logger, propertiesResolver)
        {
            _logger = logger;
            _fileSystem = fileSystem;
            _fileSystemManager = fileSystemManager;
        }


        protected override ActionResult ExecuteCore()
        {
            if(
                !TryGetProperty("CommunicationChannel", out string channel) || 
                !TryGetProperty("Message", out string messageName)
            )
            {
                return ActionResult.Failure;
            }
            if (!TryGetProperty("Buffer", out string content))
            {
                _logger.Log("Buffer is empty");
                content = string.Empty;
            }
            else
            {
                // The whole buffer goes to the log, so its contents appear there word for word.
                _logger.Log("Buffer: {0}", content);
            }

            string messagePath = _fileSystem.Path.Combine(channel, messageName);
            if (_fileSystem.File.Exists(messagePath))
            {
                _logger.Log("File exists '{0}'. Removing it...", messagePath);
                if (!_fileSystemManager.DeleteFile(messagePath,false))
                {
                    return ActionResult.Failure;
                }
            }

            // Returning inside the using block still disposes the writer, which flushes the text
            // to disk before Success reaches the caller.
            using (var fileStream = _fileSystem.File.CreateText(messagePath))
            {
                fileStream.Write(content);
                return ActionResult.Success;
            }
        }
    }
}
