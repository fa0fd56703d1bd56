/*
 * Works out once, at construction, the VPN data folder as a "vpn" subfolder of the writable common
 * data root, creating it if missing, and the sessions file path inside it; both properties then
 * return these fixed strings.
 */
using Foundation.Annotations;
using Foundation.Sdk;
using System.IO.Abstractions;


namespace Suite.Service.Vpn.Config
{
    internal sealed class LocationsProvider : ILocationsProvider
    {
        public LocationsProvider(
            IPathCatalog pathCatalog,
            IFileSystem fileSystem)
        {
            _vpnCommonDataPath = fileSystem.Path.Combine(pathCatalog.WriteRootCommonDataPath, "vpn");
            if (!fileSystem.Directory.Exists(VpnCommonDataPath))
            {
                fileSystem.Directory.CreateDirectory(VpnCommonDataPath);
            }

            _sessionsFile = fileSystem.Path.Combine(VpnCommonDataPath, LocationsProviderConstants.SessionsFileName);
        }

        public string VpnCommonDataPath => _vpnCommonDataPath;

        public string SessionsFile => _sessionsFile;

        private readonly string _vpnCommonDataPath;
        private readonly string _sessionsFile;
    }
}
