/*
 * Extends IPathCatalog with enumerations of temp and app-log paths at three scopes: common, all
 * users, and a single user identified by sid.
 */
using System.Collections.Generic;
using Foundation.Sdk;

namespace Foundation.Diagnostics;

public interface IDiagnosticsPathCatalog : IPathCatalog
{
    IEnumerable<string> EnumerateCommonTempPaths();
    IEnumerable<string> EnumerateCommonAppLogsPaths();
    /// <summary>
    /// The all-users variants return read-only maps from a string key to that key's sequence of
    /// paths.
    /// </summary>
    IReadOnlyDictionary<string, IEnumerable<string>> EnumerateAllUsersTempPaths();
    IReadOnlyDictionary<string, IEnumerable<string>> EnumerateAllUsersAppLogsPaths();
    IEnumerable<string> EnumerateUserTempPaths(string sid);
    IEnumerable<string> EnumerateUserAppLogsPaths(string sid);
}
