/*
 * Loads one message file from the channel directory into properties. The file named by Message
 * inside CommunicationChannel is read whole into Buffer, and MessageExists is set to "1" when that
 * succeeds.
 */
using System;
using System.ComponentModel.Composition;
using Calvotor.Sdk.Setup.Actions;
using System.IO.Abstractions;
using ActionResult = Microsoft.Deployment.WindowsInstaller.ActionResult;

namespace Calvotor.Sdk.Setup.Actions.Actions.Communication
{
    [Export(typeof(ICustomAction))]
    [ExportMetadata("Name", "ReadMessage")]
    internal class ReadMessageAction : CustomActionBase
    {
        private readonly ILogger _logger;
        private readonly IPropertiesResolver _propertiesResolver;
        private readonly IFileSystem _fileSystem;

        public ReadMessageAction(
            ILogger logger,
            IPropertiesResolver propertiesResolver, 
            IFileSystem fileSystem)  : base(logger, propertiesResolver)
        {
            _logger = logger;
            _propertiesResolver = propertiesResolver;
            _fileSystem = fileSystem;
        }


        protected override ActionResult ExecuteCore()
        {
            // Both outputs are cleared up front, so after a failure or a missing file they read
            // empty instead of carrying an earlier message.
            _propertiesResolver["Buffer"] = string.Empty;
            _propertiesResolver["MessageExists"] = string.Empty;

            if(!TryGetProperty("CommunicationChannel", out string channel) || 
                !TryGetProperty("Message", out string messageName))
            {
                return ActionResult.Failure;
            }

            // For example, channel "C:\ch" and Message "ready" give "C:\ch\ready".
            string messagePath = _fileSystem.Path.Combine(channel, messageName);
            if (!_fileSystem.File.Exists(messagePath))
            {
                _logger.Log("File does not exist '{0}'", messagePath);
                // An absent file gives NotExecuted, not Failure, so a message that is not there
                // yet is told apart from missing input properties.
                return ActionResult.NotExecuted;
            }

            string content = _fileSystem.File.ReadAllText(messagePath);
            _propertiesResolver["Buffer"] = content;
            _propertiesResolver["MessageExists"] = "1";

            return ActionResult.Success;
        }
    }
}
