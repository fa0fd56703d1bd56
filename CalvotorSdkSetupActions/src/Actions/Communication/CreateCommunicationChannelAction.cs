/*
 * Creates a fresh, empty channel directory for message exchange. The channel resolver maps the
 * CommunicationChannelName property to a path. Any directory already at that path is deleted, and
 * a new one is made. The path is published in CommunicationChannel, which ReadMessage,
 * WriteMessage and DestroyCommunicationChannel read afterwards.
 */
using System.ComponentModel.Composition;
using System.IO.Abstractions;
using Calvotor.Sdk.Setup.Actions;
using Calvotor.Sdk.Setup.Actions.IO;
using ActionResult = Microsoft.Deployment.WindowsInstaller.ActionResult;

namespace Calvotor.Sdk.Setup.Actions.Actions.Communication;

[Export(typeof(ICustomAction))]
[ExportMetadata("Name", "CreateCommunicationChannel")]
internal class CreateCommunicationChannelAction : CustomActionBase
{
    private readonly ILogger _logger;
    private readonly IPropertiesResolver _propertiesResolver;
    private readonly IFileSystem _fileSystem;
    private readonly IFileSystemManager _fileSystemManager;
    private readonly ICommunicationChannelResolver _channelResolver;

    public CreateCommunicationChannelAction(
        ILogger logger, 
        IPropertiesResolver propertiesResolver, 
        IFileSystem fileSystem,
        IFileSystemManager fileSystemManager,
        ICommunicationChannelResolver channelResolver
    )  : base(logger, propertiesResolver)
    {
        _logger = logger;
        _propertiesResolver = propertiesResolver;
        _fileSystem = fileSystem;
        _fileSystemManager = fileSystemManager;
        _channelResolver = channelResolver;
    }
    protected override ActionResult ExecuteCore()
    {
        // Cleared first so that, when the name is missing, the property is left empty instead of
        // holding an older path.
        _propertiesResolver["CommunicationChannel"] = string.Empty;

        if (!TryGetProperty("CommunicationChannelName", out string channelName))
        {
            return ActionResult.Failure;
        }

        string channelPath = _channelResolver.GetCommunicationChannel(channelName);
        _propertiesResolver["CommunicationChannel"] = channelPath;

        if (_fileSystem.Directory.Exists(channelPath))
        {
            _logger.Log("Directory exists '{0}'. Removing it...", channelPath);
            // A failed delete fails the action, but CommunicationChannel already holds the
            // resolved path at this point.
            if (!_fileSystemManager.DeleteFolder(channelPath,false))
            {
                return ActionResult.Failure;
            }
        }
        // Reached only when no directory exists at the path, so the result is always an empty
        // folder.
        _fileSystem.Directory.CreateDirectory(channelPath);

        return ActionResult.Success;
    }
}
