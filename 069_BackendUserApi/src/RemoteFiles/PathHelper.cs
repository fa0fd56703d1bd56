using System;
using Backend.UserApi.Model.Nodes;

namespace Backend.UserApi.RemoteFiles;

static class PathHelper
{
    public static Uri CreateRemoteFileUri(Carrier carrier, string server, string fileName, string fileHash)
    {
        return new($"https://{server}/storage/project/{carrier.Id}/files/{fileName}/{fileHash}");
    }

    public static Uri CreateRemoteUri(string server, params string[] parts)
    {
        return new("https://" + server + "/" + string.Join("/", parts));
    }
}
