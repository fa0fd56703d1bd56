/*
 * Turns a channel name into a path under the temp directory reported by the injected file system
 * abstraction. No file is created here.
 */
using System.IO;
using System.IO.Abstractions;

namespace Calvotor.Sdk.Setup.Actions;

internal class CommunicationChannelResolver : ICommunicationChannelResolver
{
    private readonly IFileSystem _fileSystem;

    public CommunicationChannelResolver(IFileSystem fileSystem)
    {
        _fileSystem = fileSystem;
    }

    public string GetCommunicationChannel(string channelName)
    {
        // If channelName is rooted, it replaces the temp path entirely, because Path.Combine keeps
        // the last rooted argument.
        return _fileSystem.Path.Combine(_fileSystem.Path.GetTempPath(), channelName); 
    }
}
