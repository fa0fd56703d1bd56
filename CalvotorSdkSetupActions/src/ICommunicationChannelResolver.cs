/*
 * Maps a channel name to the directory path the communication actions use.
 */
namespace Calvotor.Sdk.Setup.Actions;

internal interface ICommunicationChannelResolver
{
    string GetCommunicationChannel(string channelName);
}
