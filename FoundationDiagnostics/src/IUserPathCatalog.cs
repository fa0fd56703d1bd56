/*
 * Declares Try-pattern lookups of a sid's local app data path and temp path, each returning a bool
 * and an out path.
 */
namespace Foundation.Diagnostics;

public interface IUserPathCatalog
{
    bool TryGetAppLocalDataPath(string sid, out string path);

    bool TryGetTempPath(string sid, out string path);
}
