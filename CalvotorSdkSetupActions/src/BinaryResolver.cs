/*
 * Extracts an installer binary by id into the given file name and returns that file's full path,
 * resolved against the current directory.
 */
using System.IO;

namespace Calvotor.Sdk.Setup.Actions;

internal sealed class BinaryResolver : IBinaryResolver
{
    private readonly ISession _session;

    public BinaryResolver(ISession session)
    {
        _session = session;
    }
    public string Resolve(string id, string name)
    {
        _session.SaveBinary(id, name);
        return Path.GetFullPath(name);
    }
}
