using System;
using Backend.UserApi.Model.Nodes;

namespace Backend.UserApi.RemoteFiles;

static class PathHelper
{
    public static Uri CreateRemoteFileUri(Carrier carrier, string server, string fileName, string fileHash)
    {
        return new($"https://{server}/storage/project/{carrier.Id}/files/{fileName}/{fileHash}");
    }

    /// <summary>
    /// The node API is reached by https, unless the environment variable "WireGuardNodeScheme"
    /// names another scheme (a node stand-in on this machine speaks http).
    /// </summary>
    public static Uri CreateRemoteUri(string server, params string[] parts)
    {
        return new(NodeScheme + "://" + server + "/" + string.Join("/", parts));
    }

    private static string NodeScheme =>
        Environment.GetEnvironmentVariable("WireGuardNodeScheme") is { Length: > 0 } scheme ? scheme : Uri.UriSchemeHttps;
}
