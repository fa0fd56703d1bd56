/*
 * Locates an existing channel directory without changing it. The name in CommunicationChannelName
 * is mapped to a path by the channel resolver and stored in CommunicationChannel. The result
 * reports whether that directory is present. Unlike CreateCommunicationChannel, it never deletes
 * or creates anything.
 */
using System.ComponentModel.Composition;
using System.IO.Abstractions;
using ActionResult = Microsoft.Deployment.WindowsInstaller.ActionResult;

namespace Calvotor.Sdk.Setup.Actions.Actions.Communication
{
    [Export(typeof(ICustomAction))]
    [ExportMetadata("Name", "OpenCommunicationChannel")]
    internal class OpenCommunicationChannelAction : CustomActionBase
    {
        private readonly IFileSystem _fileSystem;
        private readonly IPropertiesResolver _propertiesResolver;
        private readonly ICommunicationChannelResolver _channelResolver;

        public OpenCommunicationChannelAction(
            ILogger logger,
            IPropertiesResolver propertiesResolver,
            IFileSystem fileSystem,
            ICommunicationChannelResolver channelResolver
        ) : base(logger, propertiesResolver)
        {
            _fileSystem = fileSystem;
            _propertiesResolver = propertiesResolver;
            _channelResolver = channelResolver;
        }

        protected override ActionResult ExecuteCore()
        {
            // Reset before the lookup so that a missing name leaves the property empty.
            _propertiesResolver["CommunicationChannel"] = string.Empty;

            if (!TryGetProperty("CommunicationChannelName", out string channelName))
            {
                return ActionResult.Failure;
            }

            string channelPath = _channelResolver.GetCommunicationChannel(channelName);
            _propertiesResolver["CommunicationChannel"] = channelPath;

            // A missing directory gives Failure, yet CommunicationChannel keeps the resolved path,
            // so later actions can still see it.
            if (!_fileSystem.Directory.Exists(channelPath))
            {
                return ActionResult.Failure;
            }
            else
            {
                return ActionResult.Success;
            }
        }
    }
}
